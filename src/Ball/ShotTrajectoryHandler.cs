using UnityEngine;

/// <summary>
/// The straight aim line: from the ball along the aimed direction, as long as the power asks.
/// </summary>
public class ShotTrajectoryHandler : MonoBehaviour
{
    [SerializeField]
    private LineRenderer line;

    [SerializeField]
    private float maxLength = 5f;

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
        line.positionCount = 2;
        line.SetPositions(new[] { start, start + input.CurrentDirection * (input.CurrentShootPower * maxLength) });
    }
}
