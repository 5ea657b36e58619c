using System;
using System.Collections.Generic;

/// <summary>
/// The equipped items of one player by slot: the local player's (the one that Manager gives) or an
/// opponent's. Equipping an item replaces the item of the same type in its slot.
/// </summary>
public class PlayerCustomizationDataManager
{
    readonly Dictionary<int, CustomizationDataFormats> slots;

    public PlayerCustomizationDataManager()
        : this(Manager<CustomizationDataHolder>.Get().GetAllDataBySlot())
    {
    }

    public PlayerCustomizationDataManager(Dictionary<int, CustomizationDataFormats> slots)
    {
        this.slots = slots;
    }

    public CustomizationDataFormats GetCustomizationHandlerForSlot(Enum slot)
    {
        return GetSlot(Convert.ToInt32(slot));
    }

    public void Equip(int slot, int itemId)
    {
        CharacterCustomizationManager items = Manager<CharacterCustomizationManager>.Get();
        CustomizationItemData item = items.GetCustomizationItem(itemId);
        List<int> equipped = GetSlot(slot).List;
        if (item != null)
        {
            equipped.RemoveAll(id =>
            {
                CustomizationItemData other = items.GetCustomizationItem(id);
                return other != null && other.Type.ID == item.Type.ID;
            });
        }
        equipped.Add(itemId);
    }

    CustomizationDataFormats GetSlot(int slot)
    {
        CustomizationDataFormats data;
        if (!slots.TryGetValue(slot, out data))
        {
            data = new CustomizationDataFormats(slot, new List<int>());
            slots[slot] = data;
        }
        return data;
    }
}
