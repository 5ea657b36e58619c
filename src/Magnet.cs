using UnityEngine;

/// <summary>
/// Magnet.
/// Magnets Entry Point.
/// Gets input from the Magnet objects triggers, calculates the appropriate force,
/// and applies it to the ball.
/// </summary>
public class Magnet : MonoBehaviour
{

    public float MagnetForce;
    public Transform ForcePoint;
    void OnTriggerStay(Collider go)
    {
        GolfPlayer player = go.gameObject.GetComponentInParent<GolfPlayer>();
        if (player != null)
        {
            Rigidbody ball = player.BallRigidbody;
            Vector3 pos = ForcePoint.position - ball.transform.position;
            float dist = Vector3.Distance(ForcePoint.position, ball.transform.position);
            // Inverse-square falloff, e.g. MagnetForce 4 at distance 2 gives 1. A zero or negative
            // MagnetForce applies nothing.
            float finalForce = MagnetForce / dist / dist;

            //if the magnet is not powered at our position, exit.
            if (finalForce <= 0.0f)
            {
                return;
            }
            // pos is not normalised, so the pull equals MagnetForce divided by distance (4 at
            // distance 2 gives 2). A constant downward 2 is added on top.
            ball.AddForce((Vector3.down * 2) + (pos * finalForce), ForceMode.Force);
        }
    }
}
