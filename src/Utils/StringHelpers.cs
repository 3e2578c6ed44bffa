/*
 * String helpers that space out camel case, locate the executing assembly's folder, and strip text
 * to a character range.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace RevitHelpers;

internal class StringHelpers
{
	public static string SplitCamelCase(string str, bool lowerFirstLetter)
	{
		if (string.IsNullOrWhiteSpace(str))
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder(str.Length * 2);
		stringBuilder.Append(str[0]);
		// A space goes before an uppercase letter unless the previous character is a space or
		// uppercase, so RoomNameID becomes Room Name ID.
		for (int i = 1; i < str.Length; i++)
		{
			if (char.IsUpper(str[i]))
			{
				bool flag = str[i - 1] == ' ';
				bool flag2 = char.IsUpper(str[i - 1]);
				if (!flag && !flag2)
				{
					stringBuilder.Append(' ');
				}
			}
			stringBuilder.Append(str[i]);
		}
		return stringBuilder.ToString();
	}

	public static string GetAssemblyDirectory()
	{
		// CodeBase is a file URI, and UnescapeDataString turns escapes such as %20 back into
		// spaces.
		string codeBase = Assembly.GetExecutingAssembly().CodeBase;
		UriBuilder uriBuilder = new UriBuilder(codeBase);
		string path = System.Uri.UnescapeDataString(uriBuilder.Path);
		return Path.GetDirectoryName(path);
	}

	public static string KeepLettersAndDigits(string str)
	{
		// Line breaks and hyphens are removed first. Then only '0'-'9' and 'A'-'z' remain, a range
		// that also holds '_' and '^'. For example, Fire-Rating 2 becomes FireRating2.
		str = Regex.Replace(str, @"(\r\n|\r|\n| -|-)", "");
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < str.Length; i++)
		{
			if ((str[i] >= '0' && str[i] <= '9') || (str[i] >= 'A' && str[i] <= 'z'))
			{
				stringBuilder.Append(str[i]);
			}
		}
		return stringBuilder.ToString();
	}
}
