/*
 * Serializable text and audio of one dialog line in one language.
 */
using System;
using UnityEngine;

[Serializable]
public class LineTranslation
{
	public SystemLanguage language = SystemLanguage.English;
	public string text = string.Empty;
	public string audioResourcePath = string.Empty;
	public float volumeMultiplier = 1f;

	/// <summary>
	/// Built from the language name. For example, French with the path a/b gives
	/// DialogClips/French/a/b.
	/// </summary>
	public string fullAudioPath
	{
		get{ return "DialogClips/" + language + "/" + audioResourcePath; }
	}

	public LineTranslation(SystemLanguage lang, string txt, string audioPath = "")
	{
		language = lang;
		text = txt;
		audioResourcePath = audioPath;
	}
}
