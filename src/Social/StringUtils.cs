using System.Globalization;

public static class StringUtils
{
    /// <summary>Groups the digits by thousands: 1234567 gives "1,234,567".</summary>
    public static string FormatGroupSeparator(int value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }
}
