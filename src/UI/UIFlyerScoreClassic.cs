/// <summary>
/// An in-game flyer with no setup; RequestInGameFlyerShow can queue it by type.
/// </summary>
public class UIFlyerScoreClassic : UIObject
{
}
