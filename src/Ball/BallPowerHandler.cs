using UnityEngine;

/// <summary>
/// The ball's power effects: its object is shown while a power is in use.
/// </summary>
public class BallPowerHandler : MonoBehaviour
{
    public void OnGameEnded()
    {
        gameObject.SetActive(false);
    }
}
