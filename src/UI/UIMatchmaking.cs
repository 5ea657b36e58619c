/*
 * Writes the received players' display names into the fixed name slots.
 */
using System.Collections.Generic;
using golf;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchmaking : UIPage
{
    [SerializeField] private Text[] TfPlayerNames;

    public void OnPlayersReceived(List<golf_player> players)
    {
        for (int i = 0; i < TfPlayerNames.Length; i++)
        {
            // Slots beyond the received players are blanked; players beyond the slots get no slot.
            TfPlayerNames[i].text = i < players.Count ? CoreUserDetails.BuildDisplayName(players[i].display_name) : string.Empty;
        }
    }
}
