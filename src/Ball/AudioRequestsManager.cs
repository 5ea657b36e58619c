using UnityEngine;

/// <summary>
/// Plays sounds placed in the world, at a transform. There is no sound device here: a sound
/// played is logged with its place.
/// </summary>
public class AudioRequestsManager : MonoBehaviour
{
    public static AudioRequestsManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void Request3DSound(Transform source, string soundName, float volume = 1f)
    {
        Debug.Log("Sound " + soundName + " at " + source.position + ", volume " + volume);
    }
}
