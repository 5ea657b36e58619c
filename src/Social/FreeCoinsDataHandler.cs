using golf;

/// <summary>
/// The next free coins and free chest bonuses that the server announced, with the realtime at
/// which each arrived (-1 while a collect waits for its answer).
/// </summary>
public class FreeCoinsDataHandler
{
    private static FreeCoinsDataHandler instance;

    public static FreeCoinsDataHandler Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FreeCoinsDataHandler();
            }
            return instance;
        }
    }

    public free_bonus FreeCoinsBonusData;
    public float FreeCoinsBonusDataReceiveTime;
    public free_bonus FreeChestBonusData;
    public float FreeChestBonusDataReceiveTime;

    public int FreeCoinsBonusAmount()
    {
        return FreeCoinsBonusData != null ? FreeCoinsBonusData.amount : 0;
    }
}
