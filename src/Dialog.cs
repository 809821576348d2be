/*
 * Keeps a static registry of loaded dialog packages by name and loads or unloads them from the
 * Resources folder DialogPackages/ in the current language. Loading and unloading run as
 * coroutines through YieldHelper, and outside play mode async is forced off so the work happens
 * synchronously. GetLine reads from the registry. If the package is not there, GetLine loads the
 * asset directly without registering it or calling its Load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dialog
{
	static Dictionary<string, DialogPackage> _loadedPackages = new Dictionary<string, DialogPackage>();
	static SystemLanguage _currentLanguage = SystemLanguage.Unknown;

	/// <summary>
	/// English is the default. SetLanguage only affects packages loaded after it is called, because
	/// the language is read when a load starts.
	/// </summary>
	static Dialog()
	{
		_currentLanguage = SystemLanguage.English;
	}

	public static int totalLoadedClips
	{
		get{ return DialogLine.totalLoadedClips; }
	}

	public static void SetLanguage(SystemLanguage lang)
	{
		_currentLanguage = lang;
	}

	public static Coroutine LoadPackage(string name, bool async)
	{
		async = async && Application.isPlaying;
		return YieldHelper.StartCoroutine(_LoadPackage(name, async));
	}

	public static Coroutine UnloadPackage(string name, bool async) 
	{
		async = async && Application.isPlaying;
		return YieldHelper.StartCoroutine(_UnloadPackage(name, async));
	}

	public static Coroutine UnloadAllPackages(bool async) 
	{
		return YieldHelper.StartCoroutine(_UnloadAllPackages(async));
	}

	static IEnumerator _UnloadAllPackages(bool async)
	{
		// Keys are copied first because _UnloadPackage removes entries from the dictionary, which
		// would break enumeration over its key collection.
		List<string> loadedList = new List<string>();

		foreach (string loaded in _loadedPackages.Keys)
		{
			loadedList.Add(loaded);
		}

		while (loadedList.Count > 0)
		{
			// Packages are unloaded one at a time, and each unload is awaited before the next
			// starts.
			yield return YieldHelper.StartCoroutine(_UnloadPackage(loadedList[0], async));
			loadedList.RemoveAt(0);
		}

		DialogLine.FlushStrays();
	}

	static IEnumerator _LoadPackage(string name, bool async)
	{
		DialogPackage dp = Resources.Load<DialogPackage>("DialogPackages/" + name);
		
		if (dp == null)
		{
			Debug.LogError("Dialog package '" + name + "' was not found!");
			yield break;
		}

		// don't try to load twice
		if (_loadedPackages.ContainsKey(name))
			yield break;

		if (async)
		{
			yield return dp.LoadAsync(_currentLanguage);
		}
		else
		{
			dp.Load(_currentLanguage);
		}

		// Checked again after the yield because another load of the same name may have registered
		// the package in the meantime.
		if (!_loadedPackages.ContainsKey(name))
		{
			_loadedPackages.Add(name, dp);
		}
	}

	static IEnumerator _UnloadPackage(string name, bool async) 
	{
		if (!_loadedPackages.ContainsKey(name))
			yield break;

		if (async)
		{
			yield return _loadedPackages[name].UnloadAsync();
		}
		else
		{
			_loadedPackages[name].Unload();
		}

		// The entry is removed only after the unload finishes, so GetLine can still find the
		// package while an async unload is running.
		_loadedPackages.Remove(name);
	}

	public static DialogLine GetLine(string package, string line)
	{
		DialogPackage dp = null;

		if (_loadedPackages.ContainsKey(package))
		{
			dp = _loadedPackages[package];
		}

		// couldn't find package, try to load one as resource on the fly
		if (dp == null)
		{
			dp = Resources.Load<DialogPackage>("DialogPackages/" + package);

			if (dp == null)
			{
				return null;
			}
		}

		// Returns null if the package has no line with that ID.
		return dp[line];
	}
}
