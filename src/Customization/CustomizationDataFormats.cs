/*
 * Pairs a slot number with its list of equipped item ids, and filters those ids by item type
 * through the customization manager.
 */
using System.Collections.Generic;

/// <summary>
/// The item ids equipped in one slot.
/// </summary>
public class CustomizationDataFormats
{
    public int SlotId;
    public List<int> List;

    public CustomizationDataFormats(int slotId, List<int> list)
    {
        SlotId = slotId;
        List = list;
    }

    public List<int> GetEquippedItems()
    {
        // Returns the list itself, which Equip and EquipClub change in place.
        return List;
    }

    public List<CustomizationItemData> GetEquippedItemsOfType(CustomizationConfigurationTypeStepCell type)
    {
        List<CustomizationItemData> result = new List<CustomizationItemData>();
        foreach (int id in List)
        {
            CustomizationItemData item = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(id);
            // Ids with no configured item are skipped. Types are compared by ID because each item
            // gets its own type object.
            if (item != null && item.Type.ID == type.ID)
            {
                result.Add(item);
            }
        }
        return result;
    }
}
