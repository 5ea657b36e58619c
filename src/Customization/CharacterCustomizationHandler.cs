using UnityEngine;

/// <summary>
/// Shows the look of the ball's equipped skin on the moving ball, and changes it when another skin
/// is equipped. An opponent's look waits until the opponents' data of the match is ready.
/// </summary>
public class CharacterCustomizationHandler : MonoBehaviour
{
    GolfPlayer player;
    CustomizationItemModel shownModel;
    GameObject look;

    void Awake()
    {
        player = GetComponent<GolfPlayer>();
    }

    void Update()
    {
        PlayerCustomizationDataManager data = GetEquippedData();
        if (data == null)
        {
            return;
        }

        CustomizationItemModel model = null;
        foreach (int id in data.GetCustomizationHandlerForSlot(CustomizationConstants.CustomizationItemSlotType.BALL).GetEquippedItems())
        {
            CustomizationItemData item = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(id);
            if (item != null && item.Model)
            {
                model = item.Model;
            }
        }

        if (model != shownModel)
        {
            Destroy(look);
            look = model ? Instantiate(model.apparence, player.BallRigidbody.transform) : null;
            if (look)
            {
                look.SetActive(true);
            }
            shownModel = model;
        }
    }

    PlayerCustomizationDataManager GetEquippedData()
    {
        if (player.IsPlayer())
        {
            return Manager<PlayerCustomizationDataManager>.Get();
        }
        PlayerCustomizationDataManager data = null;
        if (Manager<CustomizationDataHolder>.Get().OpponentDataReady)
        {
            Manager<GolfOpponentsCustomizationManager>.Get().opponentCustomizationManagers.TryGetValue((int)player.ID, out data);
        }
        return data;
    }
}
