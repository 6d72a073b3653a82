/*
 * Converts Unix timestamps from server JSON to local DateTime values and holds small conversion
 * helpers.
 */
using I2.Loc.SimpleJSON;
using System;

public class ServerUtilities
{
    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        // The seconds are added to the UTC epoch before ToLocalTime, so 3600 gives one hour past
        // the epoch, shifted into the local zone.
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        return dtDateTime;
    }

    public static DateTime SetJsonTimeToCs(JSONNode json, string jsonName, DateTime date)
    {
        double n;
        if (Double.TryParse(json[jsonName].ToString().Replace("\"", string.Empty), out n))
        {
            date = UnixTimeStampToDateTime(n);
        }
        // When parsing fails, TryParse leaves n at 0, so the epoch in local time is returned.
        return UnixTimeStampToDateTime(n);
    }

    public static bool IntToBool(int i)
    {
        // Any nonzero value, including negatives, gives true.
        return (i == 0 ? false : true);
    }

    public static int GetNbShopObjectBought(int pObjectLocation)
    {
        return -1;
    }

    public static void SetNbShopObjectBought(int pObjectLocation, int pValue)
    {
    }
}
