using UnityEngine;

/// <summary>
/// Holds the tuning sets: one for the players' balls and one for the bots.
/// </summary>
public class GameConstants : MonoBehaviour
{
    public static GameConstants Instance;

    public GameConstantsSO GameConstantsSO;
    public GameConstantsSO GameConstantsSOForMonkeys;

    private void Awake()
    {
        Instance = this;
    }
}
