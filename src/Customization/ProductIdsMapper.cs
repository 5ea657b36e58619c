/// <summary>
/// True only when the id has a customization config and that config's type is the ball skin type;
/// unknown ids give false.
/// </summary>
public static class ProductIdsMapper
{
    public static bool ProductIsSkin(int id)
    {
        CustomizationItemConfig config;
        return ConfigurationManager.Instance.CustomizationConfigs.GetItems().TryGetValue(id, out config)
            && config.Type == CustomizationConfigurationTypeStepCell.BALL_SKIN_ID;
    }
}
