using System.Collections.Generic;
using golf;

/// <summary>
/// The equipped items by slot, of the player and of the opponents of the match, as the server
/// sends them: the ball items in the ball slot, the clubs in the clubs slot.
/// </summary>
public class CustomizationDataHolder
{
    readonly Dictionary<int, CustomizationDataFormats> playerData = new Dictionary<int, CustomizationDataFormats>();

    public readonly Dictionary<int, Dictionary<int, CustomizationDataFormats>> OpponentsData = new Dictionary<int, Dictionary<int, CustomizationDataFormats>>();

    public bool OpponentDataReady { get; private set; }

    public Dictionary<int, CustomizationDataFormats> GetAllDataBySlot()
    {
        return playerData;
    }

    public void ReadPlayerDataFromServer(equipped_items items)
    {
        playerData.Clear();
        Read(playerData, items);
    }

    public void ReadOpponentDataFromServer(int id, equipped_items items)
    {
        OpponentsData[id] = new Dictionary<int, CustomizationDataFormats>();
        Read(OpponentsData[id], items);
    }

    public void ClearOpponentsData()
    {
        OpponentsData.Clear();
        OpponentDataReady = false;
    }

    public void SetOpponentDataReady()
    {
        OpponentDataReady = true;
    }

    static void Read(Dictionary<int, CustomizationDataFormats> slots, equipped_items items)
    {
        int ball = (int)CustomizationConstants.CustomizationItemSlotType.BALL;
        int clubs = (int)CustomizationConstants.CustomizationItemSlotType.CLUBS;
        slots[ball] = new CustomizationDataFormats(ball, new List<int>(items.ball_items));
        slots[clubs] = new CustomizationDataFormats(clubs, new List<int>(items.clubs));
    }
}
