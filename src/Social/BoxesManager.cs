using System.Collections.Generic;
using golf;
using UnityEngine;

/// <summary>
/// Opens the prize boxes: shows the open-box page for a box, and keeps the items that the server
/// says it held.
/// </summary>
public class BoxesManager
{
    public BoxCategory OpenedBoxCategory { get; private set; }
    public UIOpenBoxPage.FromPrizeSituation OpenedBoxSituation { get; private set; }
    public List<int> ItemsWon { get; private set; }

    public void OpenBox(BoxCategory category, UIOpenBoxPage.FromPrizeSituation situation)
    {
        OpenedBoxCategory = category;
        OpenedBoxSituation = situation;
        ItemsWon = new List<int>();
        UIManager.Instance.Show<UIOpenBoxPage>();
    }

    public void OnProgressiveChestResponse(List<int> itemsWon)
    {
        ItemsWon = new List<int>(itemsWon);
        Debug.Log("Box items won: " + string.Join(", ", ItemsWon));
    }

    /// <summary>The free chest was collected: the screens show the time to the next one.</summary>
    public void OnFreeChestResponse(collect_free_bonus_result result)
    {
        Debug.Log("Free chest collected; next in " + result.next_bonus.secs_until_available + " s");
        UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
    }
}
