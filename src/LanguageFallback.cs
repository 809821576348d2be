/*
 * Gives the language to try next: English falls back to Unknown, and every other language falls
 * back to English.
 */
using UnityEngine;

public static class LanguageFallback
{
	public static SystemLanguage GetFallbackFor(SystemLanguage lang)
	{
		switch (lang)
		{
			case SystemLanguage.English:
			return SystemLanguage.Unknown;

			default:
			return SystemLanguage.English;
		}
	}
}
