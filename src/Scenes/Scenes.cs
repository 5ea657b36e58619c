using UnityEngine.SceneManagement;

/// <summary>
/// The scenes of the build by name; the preloader scene is the first.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.Builders[PreloaderScene.NAME] = PreloaderScene.Build;
        SceneManager.Builders[StageManager.MAIN_SCENE_NAME] = MainScene.Build;
        SceneManager.Builders[EnvironmentScene.NAME] = EnvironmentScene.Build;
    }
}
