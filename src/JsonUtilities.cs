/*
 * Reads a JSON flag: an integer is true only when it is exactly 1, and other values go through
 * AsBool.
 */
using I2.Loc.SimpleJSON;

public class JsonUtilities
{
    public static bool isJsonValueTrue(JSONNode obj)
    {
        int temp;
        if (int.TryParse(obj, out temp))
        {
            return obj.AsInt == 1;
        }
        else
        {
            return obj.AsBool;
        }
    }
}
