using UnityEngine;

/// <summary>
/// The background behind the menu pages; SkipAnimation shows it without its enter animation once.
/// </summary>
public class UISharedBackground : UIObject
{
    public bool SkipAnimation;

    [SerializeField] private Animation EnterAnimation;

    protected override void InvokeShowStart()
    {
        base.InvokeShowStart();

        if (!SkipAnimation)
        {
            EnterAnimation.Play("SharedBackground@Enter");
        }
        SkipAnimation = false;
    }
}
