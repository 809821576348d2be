/*
 * Capitalises the first letter and puts a space before each capital that follows a non-capital:
 * "moveSpeed" becomes "Move Speed", while "HPBar" stays whole.
 */
using UnityEngine;

public static class StringExtensions
{
	public static string Nicify(this string str)
	{
		string returner = string.Empty;
		for (int i = 0; i < str.Length; i++)
		{
			if (i == 0)
			{
				returner += char.ToUpper(str[i]);
				continue;
			}
			if (char.IsUpper(str[i]) && !char.IsUpper(str[i - 1]))
				returner += " " + str[i];
			else
				returner += str[i];
		}
		return returner;
	}
}
