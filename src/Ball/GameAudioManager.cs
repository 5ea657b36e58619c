using UnityEngine;

/// <summary>
/// Plays the game's sounds by name. There is no sound device here: a sound played is logged.
/// </summary>
public class GameAudioManager : MonoBehaviour
{
    public static GameAudioManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void PlaySound(string soundName, float volume = 1f)
    {
        Debug.Log("Sound " + soundName + " at volume " + volume);
    }

    public void PlaySound(string soundName, bool loop)
    {
        Debug.Log("Sound " + soundName + (loop ? ", looped" : ""));
    }
}
