using UnityEngine;

/// <summary>
/// The main scene (StageManager.MAIN_SCENE_NAME): the match's managers, the player's ball, the
/// cameras, the inputs and the lucky shot with its target prefab.
/// </summary>
public static class MainScene
{
    // The target's rings around the hole, innermost first, in the target's local units.
    static readonly float[] TARGET_AREA_RADII = { 1f, 2f, 3f };

    public static void Build()
    {
        GolfPlayer ballPrefab = BallPrefab.Create();
        GolfPlayer player = Object.Instantiate(ballPrefab);
        player.name = "Player";

        GameObject game = SceneBuilder.Root("GameManager", typeof(GameManager), typeof(GameConstants), typeof(StageManager),
            typeof(CameraPlanesManager), typeof(AudioRequestsManager), typeof(ClubsManager));
        GameManager gameManager = game.GetComponent<GameManager>();
        gameManager.ThePlayer = player;
        gameManager.OpponentPrefab = ballPrefab;
        GameConstants constants = game.GetComponent<GameConstants>();
        constants.GameConstantsSO = new GameConstantsSO();
        constants.GameConstantsSOForMonkeys = new GameConstantsSO();

        GameObject elements = SceneBuilder.Root("Elements3D", typeof(Elements3D));
        gameManager.Elements3DRef = SceneBuilder.Blank(elements.GetComponent<Elements3D>());

        GameObject cameras = SceneBuilder.Root("CameraManager", typeof(CameraManager));
        CameraManager cameraManager = cameras.GetComponent<CameraManager>();
        cameraManager.CameraContainer = SceneBuilder.Child(cameras.transform, "CameraContainer").transform;
        GameObject mainCamera = SceneBuilder.Child(cameraManager.CameraContainer, "MainCamera", typeof(Camera), typeof(CameraCoverCheck));
        mainCamera.transform.localPosition = new Vector3(0f, 3f, -6f);
        mainCamera.transform.localRotation = Quaternion.Euler(25f, 0f, 0f);
        cameraManager.MainCamera = mainCamera.GetComponent<Camera>();
        cameraManager.AmbientCamera = SceneBuilder.Child(cameraManager.CameraContainer, "AmbientCamera", typeof(Camera)).GetComponent<Camera>();
        cameraManager.GameCamera = SceneBuilder.Child(cameras.transform, "GameCamera", typeof(GameCamera)).GetComponent<GameCamera>();
        SceneBuilder.Child(cameras.transform, "LuckyShotCamera", typeof(LuckyShotCamera));

        GameObject inputs = SceneBuilder.Root("InputsManager", typeof(InputsManager), typeof(InputProvider));
        inputs.GetComponent<InputsManager>().InputBall = player.GetComponentInChildren<InputBall>(true);

        GameObject luckyShot = SceneBuilder.Root("LuckyShotManager", typeof(LuckyShotManager));
        luckyShot.GetComponent<LuckyShotManager>().TargetPrefab = LuckyShotTargetPrefab();

        foreach (GameObject root in new[] { game, elements, cameras, inputs, luckyShot, SceneBuilder.Root("EffectsManager", typeof(EffectsManager)) })
        {
            root.SetActive(true);
        }
    }

    // The rings, innermost first, with blank effects.
    static LuckyShotTarget LuckyShotTargetPrefab()
    {
        GameObject prefab = Engine.MakePrefab(new GameObject("LuckyShotTarget"));
        LuckyShotTarget target = prefab.AddComponent<LuckyShotTarget>();
        target.Areas = new LuckyShotTargetArea[TARGET_AREA_RADII.Length];
        target.AreaBallEffects = new GameObject[TARGET_AREA_RADII.Length];
        for (int i = 0; i < TARGET_AREA_RADII.Length; i++)
        {
            target.Areas[i] = SceneBuilder.Blank(SceneBuilder.Child(prefab.transform, "Area" + (i + 1)).AddComponent<LuckyShotTargetArea>());
            target.Areas[i].Radius = TARGET_AREA_RADII[i];
            target.AreaBallEffects[i] = SceneBuilder.Child(prefab.transform, "AreaBallEffect" + (i + 1));
        }
        return SceneBuilder.Blank(target);
    }
}
