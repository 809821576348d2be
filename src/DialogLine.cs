using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One line of a DialogPackage: who says it and its translations. Loading picks the translation for
/// a language (falling back through LanguageFallback) and loads its clip from Resources at
/// "DialogClips/&lt;Language&gt;/&lt;path&gt;", at once or as a coroutine.
/// </summary>
[Serializable]
public class DialogLine
{
	static int _totalLoadedClips = 0;
	/// <summary>
	/// Clips held by loaded lines right now.
	/// </summary>
	public static int totalLoadedClips { get { return _totalLoadedClips; } }

	// Every line loaded now, whatever loaded it, so strays can be flushed.
	static List<DialogLine> _loadedLines = new List<DialogLine>();

	public string lineID = string.Empty;
	public string character = string.Empty;
	public List<LineTranslation> translations = new List<LineTranslation>();

	[NonSerialized] bool _isLoaded = false;
	[NonSerialized] bool _isLoading = false;
	[NonSerialized] int _loadRequest = 0;
	[NonSerialized] Coroutine _loadRoutine = null;
	[NonSerialized] SystemLanguage _loadedLanguage = SystemLanguage.Unknown;
	[NonSerialized] AudioClip _audioClip = null;

	public bool isLoaded { get { return _isLoaded; } }
	/// <summary>
	/// The language of the loaded translation (after any fallback).
	/// </summary>
	public SystemLanguage loadedLanguage { get { return _loadedLanguage; } }
	/// <summary>
	/// The loaded clip; null when not loaded or the translation has no audio.
	/// </summary>
	public AudioClip audioClip { get { return _audioClip; } }

	/// <summary>
	/// The text of the loaded language, or of English (with fallback) before a load.
	/// </summary>
	public string text
	{
		get
		{
			LineTranslation translation = this[_isLoaded ? _loadedLanguage : SystemLanguage.English];
			return translation != null ? translation.text : string.Empty;
		}
	}

	/// <summary>
	/// The translation for the language, else its fallbacks (any language falls back to English),
	/// else the first translation; null only when the line has none.
	/// </summary>
	public LineTranslation this[SystemLanguage lang]
	{
		get
		{
			List<SystemLanguage> tried = new List<SystemLanguage>();
			SystemLanguage current = lang;

			while (!tried.Contains(current))
			{
				tried.Add(current);
				LineTranslation found = translations.Find(t => t.language == current);
				if (found != null)
					return found;
				current = LanguageFallback.GetFallbackFor(current);
			}

			return translations.Count > 0 ? translations[0] : null;
		}
	}

	/// <summary>
	/// Loads the line in the language. Async returns the load's coroutine (outside play mode the load
	/// is synchronous); a synchronous load returns null. A line already loaded in that language, or
	/// loading, is left alone unless forceReload is set.
	/// </summary>
	public Coroutine Load(SystemLanguage lang, bool async = false, bool forceReload = false)
	{
		LineTranslation translation = this[lang];
		SystemLanguage language = translation != null ? translation.language : lang;

		if (!forceReload)
		{
			if (_isLoading)
				return _loadRoutine;
			if (_isLoaded && _loadedLanguage == language)
				return null;
		}

		Unload();

		string path = translation != null && !string.IsNullOrEmpty(translation.audioResourcePath) ? translation.fullAudioPath : null;
		int request = ++_loadRequest;

		if (async && Application.isPlaying && path != null)
		{
			_isLoading = true;
			_loadRoutine = null;
			Coroutine routine = YieldHelper.StartCoroutine(_LoadAsync(request, language, path));
			// The load may already be done when StartCoroutine returns.
			if (_isLoading && _loadRequest == request)
				_loadRoutine = routine;
			return routine;
		}

		SetLoaded(language, path != null ? Resources.Load<AudioClip>(path) : null, path);
		return null;
	}

	IEnumerator _LoadAsync(int request, SystemLanguage language, string path)
	{
		ResourceRequest resource = Resources.LoadAsync<AudioClip>(path);
		yield return resource;

		// An Unload or a newer Load during the wait drops this one.
		if (_loadRequest != request)
			yield break;

		SetLoaded(language, resource.asset as AudioClip, path);
	}

	void SetLoaded(SystemLanguage language, AudioClip clip, string path)
	{
		if (path != null && clip == null)
		{
			Debug.LogWarning("Dialog clip '" + path + "' of line '" + lineID + "' was not found.");
		}

		_isLoading = false;
		_loadRoutine = null;
		_audioClip = clip;
		if (_audioClip != null)
			_totalLoadedClips++;
		_loadedLanguage = language;
		_isLoaded = true;

		if (!_loadedLines.Contains(this))
			_loadedLines.Add(this);
	}

	/// <summary>
	/// Releases the clip and marks the line unloaded; a load in progress is dropped.
	/// </summary>
	public void Unload()
	{
		_loadRequest++;
		_isLoading = false;
		_loadRoutine = null;

		if (_audioClip != null)
		{
			// A clip that another loaded line still plays stays in memory.
			AudioClip clip = _audioClip;
			if (!_loadedLines.Exists(l => l != this && l._audioClip == clip))
				Resources.UnloadAsset(clip);
			_audioClip = null;
			_totalLoadedClips--;
		}

		_isLoaded = false;
		_loadedLanguage = SystemLanguage.Unknown;
		_loadedLines.Remove(this);
	}

	/// <summary>
	/// Unloads every line still loaded. Called once all packages are unloaded, it frees the lines
	/// loaded outside them (on the spot, from a package that was never loaded).
	/// </summary>
	public static void FlushStrays()
	{
		foreach (DialogLine line in _loadedLines.ToArray())
		{
			line.Unload();
		}
	}
}
