using UnityEngine;

/// <summary>
/// A customization item as the game shows it: its configuration's id, tag and type, and its model
/// once its package is at hand (Model for a ball skin, OtherModel for the other types).
/// </summary>
public class CustomizationItemData
{
    public enum EquippedSetMode
    {
        MODE_CLASSIC = (int)CustomizationConstants.CustomizationItemSlotType.BALL
    }

    public int ID;
    public string Tag;
    public CustomizationConfigurationTypeStepCell Type;
    public CustomizationItemModel Model;
    public CustomizationItemModel OtherModel;
}

/// <summary>
/// The loaded model of an item: its look, its icon and how long its effect lasts.
/// </summary>
public class CustomizationItemModel : MonoBehaviour
{
    public GameObject apparence;
    public Sprite EquipIcon;
    public float duration;
}
