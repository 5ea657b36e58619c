/// <summary>
/// Declares an empty type with no members, data or behavior.
/// </summary>
public class MonkeyConfigHandler
{
}
