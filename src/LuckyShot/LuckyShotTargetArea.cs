using UnityEngine;

public class LuckyShotTargetArea : MonoBehaviour
{
    /// <summary>The ring's outer edge, in its target's local units.</summary>
    public float Radius = 1f;
    public GameObject Effect;

    public int Index
    {
        get { return GetComponentInParent<LuckyShotTarget>().IndexOf(this); }
    }

    public void Play()
    {
        LuckyShotTarget.Replay(Effect, transform.position);
    }
}
