using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The environment scene of the environments sheet ("forest"), blank art: EnvData with the main light and
/// the scenery, and the holes side by side. A hole: a flat ground (top at y = 0), the cup sunk in it with the
/// hole magnet's triggers, a water box that respawns the ball, a magnet, the spawn points behind the cup facing
/// it and the bots' graph to the cup; hole 1002 has a bunker on the way. A ball that leaves a ground falls
/// into the out-of-bounds box below and respawns.
/// </summary>
public static class EnvironmentScene
{
    public const string NAME = "forest";

    static readonly int[] HOLE_IDS = { 1001, 1002 };
    const float HOLE_SPACING = 100f;
    const int BUNKER_HOLE_ID = 1002;
    const float OUT_OF_BOUNDS_DEPTH = 5f;
    static readonly Vector3 OUT_OF_BOUNDS_SIZE = new Vector3(10000f, 2f, 10000f);

    // In a hole's local units.
    static readonly Vector3 GROUND = new Vector3(0f, -0.5f, 10f);
    static readonly Vector3 GROUND_SIZE = new Vector3(20f, 1f, 40f);
    static readonly Vector3 CUP = new Vector3(0f, 0f, 8f);
    const float CUP_RADIUS = 0.05f;
    // The cup: a square opening in the ground (half its side), its trigger this deep and its floor twice as deep.
    const float CUP_OPENING = 0.15f;
    const float CUP_DEPTH = 0.15f;
    // The shot help's magnet circle: the hole magnet's inner radius at the top accuracy level (0.4 + 3 x 0.4).
    const float HOLE_MAGNET_RADIUS = 1.6f;
    const float HOLE_MAGNET_TINY_RADIUS = 0.25f;
    // Up to six players a match (a rank starts at 6); the lucky shot uses the first three.
    const int SPAWN_POINTS = 6;
    const float SPAWN_POINT_SPACING = 1f;
    static readonly Vector3 WATER = new Vector3(6f, 0f, 8f);
    static readonly Vector3 WATER_SIZE = new Vector3(4f, 1f, 10f);
    static readonly Vector3 MAGNET = new Vector3(-5f, 0f, 6f);
    const float MAGNET_RADIUS = 2f;
    const float MAGNET_FORCE = 4f;
    // The bots' way to the cup, which is the goal.
    static readonly Vector3[] WAYPOINTS = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 4f) };
    static readonly Vector3 BUNKER = new Vector3(0f, 0f, 2.5f);
    static readonly Vector3 BUNKER_SIZE = new Vector3(4f, 0.2f, 2f);

    public static void Build()
    {
        GameObject light = SceneBuilder.Root("MainLight", typeof(Light));
        light.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
        GameObject env = SceneBuilder.Root("Environment");
        EnvData envData = SceneBuilder.Root("EnvData", typeof(EnvData)).GetComponent<EnvData>();
        envData.MainLight = light.GetComponent<Light>();
        envData.Env = env;

        GameObject outOfBounds = SceneBuilder.Root("OutOfBounds", typeof(RespawnTrigger));
        TriggerBox(outOfBounds, new Vector3((HOLE_IDS.Length - 1) * HOLE_SPACING * 0.5f, -OUT_OF_BOUNDS_DEPTH, 0f), OUT_OF_BOUNDS_SIZE);

        List<GameObject> roots = new List<GameObject> { light, env, envData.gameObject, outOfBounds };
        for (int i = 0; i < HOLE_IDS.Length; i++)
        {
            roots.Add(BuildHole(HOLE_IDS[i], new Vector3(i * HOLE_SPACING, 0f, 0f)));
        }
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    static GameObject BuildHole(int id, Vector3 position)
    {
        GameObject hole = SceneBuilder.Root("Hole" + id, typeof(Hole));
        hole.transform.position = position;
        hole.GetComponent<Hole>().Id = id;

        GameObject ground = SceneBuilder.Child(hole.transform, "Ground");
        ground.transform.localPosition = GROUND;
        ground.layer = LayerMask.NameToLayer("Ground");
        BuildGroundAroundCup(ground);

        GameObject cupTrigger = Trigger(hole.transform, "Cup", CUP, CUP_RADIUS, typeof(HoleTrigger));
        cupTrigger.GetComponent<SphereCollider>().center = Vector3.down * CUP_DEPTH;
        Transform cup = cupTrigger.transform;
        GameObject magnetCircle = Trigger(cup, "HoleMagnet", Vector3.zero, HOLE_MAGNET_RADIUS);
        magnetCircle.tag = "HoleMagnet";
        magnetCircle.layer = LayerMask.NameToLayer("HoleMagnet");
        Trigger(cup, "HoleMagnetTiny", Vector3.zero, HOLE_MAGNET_TINY_RADIUS).tag = "HoleMagnetTiny";

        TriggerBox(SceneBuilder.Child(hole.transform, "Water", typeof(RespawnTrigger)), WATER, WATER_SIZE);

        Magnet magnet = Trigger(hole.transform, "Magnet", MAGNET, MAGNET_RADIUS, typeof(Magnet)).GetComponent<Magnet>();
        magnet.MagnetForce = MAGNET_FORCE;
        magnet.ForcePoint = SceneBuilder.Child(magnet.transform, "ForcePoint").transform;

        for (int i = 0; i < SPAWN_POINTS; i++)
        {
            Transform spawnPoint = SceneBuilder.Child(hole.transform, "SpawnPoint" + (i + 1), typeof(SpawnPoint)).transform;
            spawnPoint.localPosition = new Vector3((i - (SPAWN_POINTS - 1) * 0.5f) * SPAWN_POINT_SPACING, 0f, 0f);
            spawnPoint.forward = CUP - spawnPoint.localPosition;
        }

        Transform graph = SceneBuilder.Child(hole.transform, "AIGraph", typeof(AIGraph)).transform;
        POI previous = null;
        for (int i = 0; i <= WAYPOINTS.Length; i++)
        {
            POI poi = SceneBuilder.Child(graph, i < WAYPOINTS.Length ? "POI" + (i + 1) : "Goal", typeof(POI)).GetComponent<POI>();
            poi.transform.localPosition = i < WAYPOINTS.Length ? WAYPOINTS[i] : CUP;
            if (previous != null)
            {
                previous.Neighbours.Add(poi);
            }
            previous = poi;
        }
        previous.Type = POI.NodeType.Goal;

        if (id == BUNKER_HOLE_ID)
        {
            GameObject bunker = SceneBuilder.Child(hole.transform, "Bunker");
            bunker.transform.localPosition = BUNKER;
            bunker.tag = "Sand";
            MeshCollider sand = bunker.AddComponent<MeshCollider>();
            sand.isTrigger = true;
            sand.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, BUNKER_SIZE) };
        }
        return hole;
    }

    // The ground's boxes: before, after and beside the cup's square opening, and the cup's floor.
    static void BuildGroundAroundCup(GameObject ground)
    {
        Vector3 cup = CUP - GROUND;
        Vector3 min = -GROUND_SIZE * 0.5f;
        Vector3 max = GROUND_SIZE * 0.5f;
        GroundBox(ground, new Vector3(min.x, min.y, min.z), new Vector3(max.x, max.y, cup.z - CUP_OPENING));
        GroundBox(ground, new Vector3(min.x, min.y, cup.z + CUP_OPENING), new Vector3(max.x, max.y, max.z));
        GroundBox(ground, new Vector3(min.x, min.y, cup.z - CUP_OPENING), new Vector3(cup.x - CUP_OPENING, max.y, cup.z + CUP_OPENING));
        GroundBox(ground, new Vector3(cup.x + CUP_OPENING, min.y, cup.z - CUP_OPENING), new Vector3(max.x, max.y, cup.z + CUP_OPENING));
        GroundBox(ground, new Vector3(cup.x - CUP_OPENING, min.y, cup.z - CUP_OPENING), new Vector3(cup.x + CUP_OPENING, max.y - CUP_DEPTH * 2f, cup.z + CUP_OPENING));
    }

    static void GroundBox(GameObject ground, Vector3 min, Vector3 max)
    {
        BoxCollider box = ground.AddComponent<BoxCollider>();
        box.center = (min + max) * 0.5f;
        box.size = max - min;
    }

    static void TriggerBox(GameObject go, Vector3 position, Vector3 size)
    {
        go.transform.localPosition = position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
    }

    // A child at the local position with a trigger sphere.
    static GameObject Trigger(Transform parent, string name, Vector3 position, float radius, params Type[] components)
    {
        GameObject go = SceneBuilder.Child(parent, name, components);
        go.transform.localPosition = position;
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = radius;
        return go;
    }
}
