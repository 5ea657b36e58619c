using System.Linq;
using golf.ownership_info;
using UnityEngine;

public enum MonkeyMode
{
    Playing
}

/// <summary>
/// The bot that plays a ball: once the ball may be shot and a moment has passed, it aims at the
/// next point of the hole's AIGraph on the way to the goal, with the power that rolls the ball
/// there, and an error by its level.
/// </summary>
public class MonkeyAgent : MonoBehaviour
{
    [SerializeField]
    private float thinkTime = 1.5f;

    // The slowing of a rolling ball, from which the speed to reach a point comes.
    [SerializeField]
    private float rollingDeceleration = 1.5f;

    // The time that a shot takes, wait included, when the bot's play is simulated.
    [SerializeField]
    private float simulatedShotTime = 6f;

    // The largest aim error in degrees and power error in parts, by level_type.
    [SerializeField]
    private float[] aimErrors = { 8f, 2f };

    [SerializeField]
    private float[] powerErrors = { 0.2f, 0.05f };

    public MonkeyMode Mode;
    public level_type Type;

    private GolfPlayer player;
    private System.Random random = new System.Random();
    private float waitTime;

    private void Awake()
    {
        player = GetComponent<GolfPlayer>();
    }

    // This client now plays the bot: its choices follow from the record.
    public void OnChangeOwnershipReceived(int recordId)
    {
        random = new System.Random(recordId);
        waitTime = thinkTime;
        Debug.Log("Bot " + player.ID + " (" + Type + ") plays record " + recordId);
    }

    private void Update()
    {
        if (!player.BotCanShoot())
        {
            waitTime = thinkTime;
            return;
        }

        waitTime -= Time.deltaTime;
        if (waitTime > 0f)
        {
            return;
        }
        waitTime = thinkTime;
        POI target = NextTarget();
        if (target == null)
        {
            return;
        }

        Vector3 toTarget = target.Position - player.BallRigidbody.position;
        toTarget.y = 0f;
        Vector3 direction = Quaternion.AngleAxis(Error(aimErrors), Vector3.up) * toTarget.normalized;
        float power = Mathf.Clamp01(PowerFor(toTarget.magnitude, direction) * (1f + Error(powerErrors)));
        player.OnShoot(power, direction);
    }

    // Moves the ball through the points that it would have reached in that time; the goal is left to play.
    public void SimulateFuturePosition(int milliseconds)
    {
        POI target = NextTarget();
        for (float time = milliseconds * 0.001f; time >= simulatedShotTime && target != null && target.Type != POI.NodeType.Goal; time -= simulatedShotTime)
        {
            player.MoveInstantly(target.Position + Vector3.up * player.BallRadius);
            target = NextTarget();
        }
    }

    // The point after the nearest one on the shortest way to the goal.
    private POI NextTarget()
    {
        AIGraph graph = player.CurrentHole != null ? player.CurrentHole.GetComponentInChildren<AIGraph>() : null;
        if (graph == null)
        {
            return null;
        }
        Vector3 position = player.BallRigidbody.position;
        POI nearest = graph.Graph.Nodes.Where(n => n.Type != POI.NodeType.Goal).OrderBy(n => Vector3.Distance(n.Position, position)).First();
        POI next = null;
        graph.Graph.Dijkstra(nearest, graph.Goal, path => next = path[1]);
        return next;
    }

    // The power whose shot starts at the speed that rolls the ball that far.
    private float PowerFor(float distance, Vector3 direction)
    {
        float speed = Mathf.Sqrt(2f * rollingDeceleration * distance);
        float low = 0f;
        float high = 1f;
        for (int i = 0; i < 20; i++)
        {
            float power = (low + high) * 0.5f;
            if (player.GetInitialVelocity(power, direction).magnitude < speed)
            {
                low = power;
            }
            else
            {
                high = power;
            }
        }
        return high;
    }

    private float Error(float[] errors)
    {
        return (float)(random.NextDouble() * 2.0 - 1.0) * errors[(int)Type];
    }
}
