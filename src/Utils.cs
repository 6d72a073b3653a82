/*
 * SetSpaceBeforeUpperCase puts a space before each uppercase letter after the first character and
 * lowercases that letter, so MyLevelName becomes My level name.
 */
using UnityEngine;
using UnityEngine.Advertisements;


public class Utils
{
	public static string SetSpaceBeforeUpperCase(string str)
	{
		string result = string.Empty;
		for (int i = 0; i < str.Length; i++)
		{
			char character = str[i];
			if (char.IsUpper(character) && result.Length > 0)
			{
				result += " " + char.ToLower(character);
			}
			else
			{
				result += character;
			}
		}
		return result;
	}
}
