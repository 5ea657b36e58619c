/*
 * Caches one CustomizationItemData per configured item id, built from the item's configuration on
 * first lookup. GetCustomizationItem returns null for ids that are not configured. For known ids
 * it retries loading a model on each call until one is set, storing it as Model for ball skins and
 * as OtherModel for other types.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The customization items of the configuration. An item's model is loaded once its package is
/// downloaded; an item without a package ("none") is built in. The art is a blank placeholder.
/// </summary>
public class CharacterCustomizationManager
{
    readonly Dictionary<int, CustomizationItemData> items = new Dictionary<int, CustomizationItemData>();

    public CustomizationItemData GetCustomizationItem(int id)
    {
        CustomizationItemConfig config;
        if (!ConfigurationManager.Instance.CustomizationConfigs.GetItems().TryGetValue(id, out config))
        {
            return null;
        }

        CustomizationItemData data;
        if (!items.TryGetValue(id, out data))
        {
            data = new CustomizationItemData { ID = id, Tag = config.Tag, Type = new CustomizationConfigurationTypeStepCell(config.Type) };
            items[id] = data;
        }

        // The package counts as available when the config names none, an empty string or "none",
        // or when the customization downloads manager has the file cached. Until then the data
        // comes back without a model, and the next call tries again.
        if (!data.Model && !data.OtherModel && IsPackageAvailable(config.Package))
        {
            CustomizationItemModel model = LoadModel(config);
            if (config.Type == CustomizationConfigurationTypeStepCell.BALL_SKIN_ID)
            {
                data.Model = model;
            }
            else
            {
                data.OtherModel = model;
            }
        }
        return data;
    }

    static bool IsPackageAvailable(string package)
    {
        return string.IsNullOrEmpty(package) || package.Equals("none") || CustomizationDownloadsManager.Get().IsPackageDownloaded(package);
    }

    static CustomizationItemModel LoadModel(CustomizationItemConfig config)
    {
        // Builds an inactive GameObject, named by the tag, that survives scene loads and serves as
        // its own apparence; the icon is a new empty Sprite.
        GameObject go = new GameObject(config.Tag);
        go.SetActive(false);
        Object.DontDestroyOnLoad(go);
        CustomizationItemModel model = go.AddComponent<CustomizationItemModel>();
        model.apparence = go;
        model.EquipIcon = new Sprite();
        model.duration = config.Duration;
        return model;
    }
}
