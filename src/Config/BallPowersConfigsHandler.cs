/// <summary>
/// Empty class: it holds no state and has no members.
/// </summary>
public class BallPowersConfigsHandler
{
}
