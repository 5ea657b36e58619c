using UnityEngine;

/// <summary>
/// Keeps the camera's phase of play (told by the ball, the hole and the lucky shot) and the
/// light direction of the match, which it gives to the current environment's main light.
/// </summary>
public class CameraPlanesManager : MonoBehaviour
{
    public enum Phase
    {
        Aiming,
        ShotTaken,
        LuckyShotTaken,
        HoleCompleted,
        GameEnded
    }

    public static CameraPlanesManager Instance;

    public Phase CurrentPhase { get; private set; }
    public Vector3 LightDirection { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void LateUpdate()
    {
        if (LightDirection != Vector3.zero && EnvData.CurrentEnvData)
        {
            EnvData.CurrentEnvData.MainLight.transform.forward = LightDirection;
        }
    }

    public void OnStopMoving()
    {
        CurrentPhase = Phase.Aiming;
    }

    public void OnShotTaken()
    {
        CurrentPhase = Phase.ShotTaken;
    }

    public void OnShotTakenLuckyShot()
    {
        CurrentPhase = Phase.LuckyShotTaken;
    }

    public void OnHoleCompleted()
    {
        CurrentPhase = Phase.HoleCompleted;
    }

    public void OnGameEnded()
    {
        CurrentPhase = Phase.GameEnded;
    }

    public void OnLightDirection(Vector3 direction)
    {
        LightDirection = direction;
    }
}
