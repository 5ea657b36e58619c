using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public enum GameplaycameraState
    {
        Gameplay,
        Aereal
    }

    public Camera MainCamera;
    public Camera AmbientCamera;
    public Transform CameraContainer;
    public GameCamera GameCamera;

    /// <summary>While set, the lucky-shot camera's cutscenes hold the container and the game camera waits.</summary>
    public bool OverrideInLuckyShotMode { get; set; }

    public GameplaycameraState State { get; private set; }

    public void SetGameCameraState(GameplaycameraState state)
    {
        State = state;
    }
}
