// Stand-in for the PreciseLocale plugin: the machine's region settings.
using System.Globalization;

public static class PreciseLocale
{
	public static string GetCurrencyCode() { return RegionInfo.CurrentRegion.ISOCurrencySymbol; }
}
