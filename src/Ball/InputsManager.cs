using UnityEngine;

public class InputsManager : MonoBehaviour
{
    // The player's ball's InputBall, set by the scene.
    public InputBall InputBall;

    public bool IsInputEnable { get; private set; } = true;

    public void SetInputEnabled(bool enabled)
    {
        IsInputEnable = enabled;
    }
}
