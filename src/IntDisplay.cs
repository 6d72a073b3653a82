/*
 * Formats an integer with spaces between groups of three digits: -1234567 becomes "-1 234 567".
 */
using System.Globalization;

public class IntDisplay
{
    public static string separateNumbers(int toFormat)
    {
        NumberFormatInfo provider = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        provider.NumberGroupSeparator = " ";
        return toFormat.ToString("#,0", provider);
    }
}
