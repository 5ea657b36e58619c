using UnityEngine;

/// <summary>
/// Places effects in the world, under this object, for a time.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    public static EffectsManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void AddEffect(GameObject effect, Vector3 position, float scale, float duration, bool destroyAfterDuration)
    {
        GameObject instance = Instantiate(effect, transform);
        instance.transform.position = position;
        instance.transform.localScale = Vector3.one * scale;
        if (destroyAfterDuration)
        {
            Destroy(instance, duration);
        }
    }
}
