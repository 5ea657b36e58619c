using UnityEngine;

/// <summary>
/// The pointer as the game reads it: while disabled, no press, drag or release gets through.
/// </summary>
public class InputProvider : MonoBehaviour
{
    public static InputProvider Instance;

    private void Awake()
    {
        Instance = this;
    }

    public bool IsPressed
    {
        get { return enabled && Input.GetMouseButton(0); }
    }

    public bool WasPressed
    {
        get { return enabled && Input.GetMouseButtonDown(0); }
    }

    public bool WasReleased
    {
        get { return enabled && Input.GetMouseButtonUp(0); }
    }

    public Vector3 Position
    {
        get { return Input.mousePosition; }
    }
}
