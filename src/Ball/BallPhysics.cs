using UnityEngine;

/// <summary>
/// The ball's rolling: a drag by terrain while it touches the ground, and the spin that the
/// ground's friction turns into rolling speed.
/// </summary>
public class BallPhysics : MonoBehaviour
{
    [SerializeField]
    private float grassDrag = 0.6f;

    [SerializeField]
    private float sandDrag = 4f;

    [SerializeField]
    private float iceDrag = 0.05f;

    // The share of the spin that the ground takes each second.
    [SerializeField]
    private float spinGrip = 2f;

    public Vector3 AngularVelocity { get; set; }

    private Rigidbody body;
    private BallCollision ballCollision;
    private float radius;

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
        ballCollision = GetComponent<BallCollision>();
        radius = GetComponentInChildren<SphereCollider>().radius;
    }

    private void FixedUpdate()
    {
        if (body.isKinematic)
        {
            return;
        }

        if (!ballCollision.IsOnGround)
        {
            body.drag = 0f;
            return;
        }

        body.drag = ballCollision.IsOnSand ? sandDrag : ballCollision.IsOnIce ? iceDrag : grassDrag;
        float grip = Mathf.Clamp01(spinGrip * Time.deltaTime);
        body.velocity += Vector3.Cross(AngularVelocity, Vector3.up) * (radius * grip);
        AngularVelocity *= 1f - grip;
    }
}
