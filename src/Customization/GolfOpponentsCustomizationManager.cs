/*
 * Rebuilds a manager of equipped items for each opponent, from the opponents' data in
 * CustomizationDataHolder, every time opponent data arrives.
 */
using System.Collections.Generic;

/// <summary>
/// The equipped items of the match's opponents, by player id.
/// </summary>
public class GolfOpponentsCustomizationManager
{
    public readonly Dictionary<int, PlayerCustomizationDataManager> opponentCustomizationManagers = new Dictionary<int, PlayerCustomizationDataManager>();

    public void OpponentDataArrived()
    {
        // Clearing first drops opponents that are missing from the latest data.
        opponentCustomizationManagers.Clear();
        foreach (KeyValuePair<int, Dictionary<int, CustomizationDataFormats>> pair in Manager<CustomizationDataHolder>.Get().OpponentsData)
        {
            // Each manager keeps the holder's slot dictionary itself, so equipping through it
            // changes the holder's data.
            opponentCustomizationManagers[pair.Key] = new PlayerCustomizationDataManager(pair.Value);
        }
    }
}
