using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads an environment scene beside the main scene and keeps the holes of the match in their
/// order: a player's hole counter is the index of its current hole.
/// </summary>
public class StageManager : MonoBehaviour
{
    public const string MAIN_SCENE_NAME = "Main";

    /// <summary>
    /// The part of the loading bar that the tutorial's downloads took before the stage loads.
    /// </summary>
    public static float TUTORIAL_WEIGHT;

    public static StageManager Instance;

    public event Action<bool> AllHolesLoaded;
    public event Action<bool> CurrentHoleAssigned;

    public bool HoleLoaded { get; private set; }

    private string loadedSceneName;
    private readonly List<Hole> holes = new List<Hole>();

    private void Awake()
    {
        Instance = this;
    }

    public Hole CurrentHoleById(int index)
    {
        return index < holes.Count ? holes[index] : null;
    }

    public void Load(int environmentId, int[] holeIds)
    {
        Load(ConfigurationManager.Instance.HolesConfigs.GetEnvConfig(environmentId).SceneName, holeIds);
    }

    /// <summary>
    /// The events fire on a later frame, also when the scene is already loaded.
    /// </summary>
    public void Load(string sceneName, int[] holeIds)
    {
        HoleLoaded = false;
        holes.Clear();
        StartCoroutine(LoadRoutine(sceneName, holeIds));
    }

    /// <summary>
    /// Tells the players that the hole of their counter is now the current one.
    /// </summary>
    public void AssignCurrentHole()
    {
        if (CurrentHoleAssigned != null)
        {
            CurrentHoleAssigned(HoleLoaded);
        }
    }

    private IEnumerator LoadRoutine(string sceneName, int[] holeIds)
    {
        if (sceneName == loadedSceneName)
        {
            yield return null;
        }
        else
        {
            if (loadedSceneName != null)
            {
                SceneManager.UnloadSceneAsync(loadedSceneName);
            }
            loadedSceneName = sceneName;
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        Hole[] sceneHoles = FindObjectsOfType<Hole>();
        foreach (int id in holeIds)
        {
            Hole hole = Array.Find(sceneHoles, h => h.Id == id);
            if (hole == null)
            {
                Debug.LogError("Hole " + id + " not found in scene " + sceneName);
                holes.Clear();
                break;
            }
            holes.Add(hole);
        }

        HoleLoaded = holes.Count > 0;
        AssignCurrentHole();
        if (AllHolesLoaded != null)
        {
            AllHolesLoaded(HoleLoaded);
        }
    }
}
