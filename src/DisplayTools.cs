/// <summary>
/// Walking leftward, inserts a space before every third digit from the right: 1234567 gives "1 234
/// 567", while -123 stays "-123".
/// </summary>
public class DisplayTools
{
    public static string ConvertNumberFormat(int value)
    {
        string result = value.ToString();
        int count = 0;
        for (int i = result.Length - 1; i >= 0; i--)
        {
            count++;
            if (count % 3 == 0 && i > 0 && result[i - 1] != '-')
            {
                result = result.Insert(i, " ");
            }
        }
        return result;
    }
}
