/// <summary>
/// Defines the slot numbers used as keys of the per-slot equipped-item tables.
/// </summary>
public static class CustomizationConstants
{
    public enum CustomizationItemSlotType
    {
        BALL = 1,
        CLUBS = 2
    }
}
