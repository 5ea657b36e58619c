using UnityEngine;

/// <summary>
/// The aim as a flight path: the points the ball would pass, shot with the aimed power and
/// direction, under gravity.
/// </summary>
public class ShotTrajectoryPreviewParabolic : MonoBehaviour
{
    [SerializeField]
    private LineRenderer line;

    [SerializeField]
    private int pointsCount = 20;

    [SerializeField]
    private float timeStep = 0.05f;

    private GolfPlayer player;

    private void Awake()
    {
        player = GetComponentInParent<GolfPlayer>();
    }

    private void LateUpdate()
    {
        InputBall input = Manager<InputsManager>.Instance.InputBall;
        if (!input.IsDragging)
        {
            line.positionCount = 0;
            return;
        }
        Vector3 start = player.BallRigidbody.position;
        Vector3 velocity = player.GetInitialVelocity(input.CurrentShootPower, input.CurrentDirection);
        Vector3[] points = new Vector3[pointsCount];
        for (int i = 0; i < pointsCount; i++)
        {
            float t = i * timeStep;
            points[i] = start + velocity * t + Physics.gravity * (0.5f * t * t);
        }
        line.positionCount = pointsCount;
        line.SetPositions(points);
    }
}
