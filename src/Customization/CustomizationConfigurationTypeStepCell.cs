/// <summary>
/// The type of a customization item, by the type id of its configuration.
/// </summary>
public class CustomizationConfigurationTypeStepCell
{
    public const int BALL_SKIN_ID = 1;

    public static readonly CustomizationConfigurationTypeStepCell UI_ANIMATION__HOLE_FX = new CustomizationConfigurationTypeStepCell(3);

    public readonly int ID;

    public CustomizationConfigurationTypeStepCell(int id)
    {
        ID = id;
    }
}
