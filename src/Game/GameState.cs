/*
 * Game phases that GameManager tracks: login, menu and four play modes.
 */
namespace GameState
{
    public enum GameStateTypes
    {
        Login,
        Menu,
        PlayingStandard,
        PlayingRush,
        PlayingLuckyShot,
        PlayingTutorial
    }
}
