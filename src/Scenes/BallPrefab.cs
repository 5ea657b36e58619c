using UnityEngine;

/// <summary>
/// The ball prefab: GolfPlayer's hierarchy with blank art. The rigidbody is on the root, which gets the ball's
/// collisions; the collider is on the ball container, a direct child, so that triggers find the GolfPlayer as
/// its parent, and hiding the container in the hole takes the ball out of play.
/// </summary>
public static class BallPrefab
{
    const int CLUB_STAT_LEVELS = 3;

    public static GolfPlayer Create()
    {
        GameObject root = Engine.MakePrefab(new GameObject("Ball"));
        GolfPlayer player = root.AddComponent<GolfPlayer>();
        root.AddComponent<CheckBallStuck>();
        root.AddComponent<MonkeyAgent>().enabled = false;
        root.AddComponent<InputBall>();
        root.AddComponent<CharacterCustomizationHandler>();
        root.AddComponent<DebugMeasureDistanceByShotPower>();
        AddClubStats(root);

        // A ball at rest is kinematic and without gravity, as StopMoving leaves it.
        Rigidbody body = root.AddComponent<Rigidbody>();
        root.AddComponent<BallCollision>();
        root.AddComponent<BallPhysics>();
        root.AddComponent<PlayerHoleMagnet>();
        body.isKinematic = true;
        body.useGravity = false;
        GameObject ball = SceneBuilder.Child(root.transform, "BallContainer", typeof(SphereCollider));
        ball.GetComponent<SphereCollider>().radius = 0.1f;

        player.trailsContainer = SceneBuilder.Child(ball.transform, "Trails");
        player.trailRenderer = SceneBuilder.Child(player.trailsContainer.transform, "Trail").AddComponent<TrailRenderer>();
        SceneBuilder.Child(ball.transform, "BallPowerHandler", typeof(BallPowerHandler)).SetActive(false);
        ShadowManager shadow = SceneBuilder.Blank(SceneBuilder.Child(ball.transform, "Shadow").AddComponent<ShadowManager>());
        shadow.shadowRayLayermask = LayerMask.GetMask("Ground");
        player.uiObjects = SceneBuilder.Blank(SceneBuilder.Child(ball.transform, "PlayerUI").AddComponent<PlayerUiObject>());

        GameObject cursor = SceneBuilder.Child(root.transform, "ShotCursorArrow");
        SceneBuilder.Blank(SceneBuilder.Child(root.transform, "ShotTrajectoryHandler").AddComponent<ShotTrajectoryHandler>());
        SceneBuilder.Blank(SceneBuilder.Child(root.transform, "ShotTrajectoryPreviewParabolic").AddComponent<ShotTrajectoryPreviewParabolic>())
            .gameObject.SetActive(false);

        Serialized.Set(player, "ballRigidbody", body);
        Serialized.Set(player, "ballContainer", ball.transform);
        Serialized.Set(player, "shotCursorContainer", cursor.transform);
        Serialized.Set(player, "BallMesh", SceneBuilder.Child(ball.transform, "BallMesh").AddComponent<MeshRenderer>());
        player.GodRayMask = LayerMask.GetMask("Ground");
        player.AccuracyRayCastLayerMask = LayerMask.GetMask("HoleMagnet");
        return player;
    }

    // Per stat level (the clubs sheet's levels 1 to 3): a power level adds a tenth of the shot's speed at full
    // power, the lofted shot keeps the shot's speed, and the accuracy value is the level itself.
    static void AddClubStats(GameObject root)
    {
        ClubStatHandler stats = root.AddComponent<ClubStatHandler>();
        stats.PowerConfigs = new ClubStatHandler.StatConfig[CLUB_STAT_LEVELS];
        stats.ParabolicPowerConfigs = new ClubStatHandler.StatConfig[CLUB_STAT_LEVELS];
        stats.AccuracyConfigs = new ClubStatHandler.StatConfig[CLUB_STAT_LEVELS];
        for (int level = 0; level < CLUB_STAT_LEVELS; level++)
        {
            stats.PowerConfigs[level] = new ClubStatHandler.StatConfig { Amplitude = 0.1f * level, AnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)) };
            stats.ParabolicPowerConfigs[level] = new ClubStatHandler.StatConfig { AnimationCurve = new AnimationCurve(new Keyframe(0f, 1f)) };
            stats.AccuracyConfigs[level] = new ClubStatHandler.StatConfig { Value = level + 1 };
        }
    }
}
