/*
 * Holds an ordered list of dialog lines as a ScriptableObject asset and tracks whether they are
 * loaded for a language. Load loads every line at once. LoadAsync loads the lines one after
 * another in a coroutine, and an unload stops it by moving the state away from Loading. A line
 * added while the package is loaded or loading is loaded right away in the package's language.
 * Lookups by ID are linear scans.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogPackage : ScriptableObject, IEnumerable
{
	[SerializeField] List<DialogLine> _lines = new List<DialogLine>();
	LoadingState _loadingState;
	SystemLanguage _loadedLanguage = SystemLanguage.Unknown;

	public List<DialogLine> lines { get { return _lines; } }
	public LoadingState loadingState { get { return _loadingState; } }
	public bool isLoaded { get { return _loadingState == LoadingState.Loaded; } }
	public int lineCount {  get { return _lines.Count; } }

	/// <summary>
	/// Scans every line each time it is read and counts those whose own isLoaded is true.
	/// </summary>
	public int loadedLineCount 
	{
		get
		{
			int i = 0;

			foreach (DialogLine line in _lines)
			{
				if (line.isLoaded)
				{
					i++;
				}
			}

			return i;
		}
	}

	public List<string> lineKeys {
		get
		{
			List<string> keys = new List<string>();

			foreach (DialogLine line in _lines)
			{
				keys.Add(line.lineID);
			}

			return keys;
		}
	}

	/// <summary>
	/// Linear search by lineID. With duplicate IDs the earliest line wins, and an unknown ID gives
	/// null rather than an exception.
	/// </summary>
	public DialogLine this[string id]
	{
		get
		{
			foreach (DialogLine line in _lines)
			{
				if (line.lineID == id)
					return line;
			}

			return null;
		}
	}

	/// <summary>
	/// Unlike the string indexer, an index out of range throws.
	/// </summary>
	public DialogLine this[int index]
	{
		get
		{
			if (index < 0 || index >= _lines.Count)
			{
				throw new ArgumentOutOfRangeException();
			}

			return _lines[index];
		}
	}

	public IEnumerator GetEnumerator()
	{
		return _lines.GetEnumerator();
	}

	/// <summary>
	/// Tries chr_0001, chr_0002 and so on, and returns the first ID no line uses. If chr_0001 and
	/// chr_0002 exist it returns chr_0003. Gaps are reused, so if chr_0001 has been removed it is
	/// returned again.
	/// </summary>
	public string GetNewKeyForCharacter(string chr)
	{
		int index = 1;
		string newKey = chr + "_" + index.ToString("D4");			

		while (this[newKey] != null) // if already found, increment
		{
			index++;
			newKey = chr + "_" + index.ToString("D4");			
		}

		return newKey; // if not found, key doesn't exist, return it.
	}

	public void AddLine(DialogLine line)
	{
		_lines.Add(line);

		// Loads the new line in the stored language so it matches the rest of a loaded or loading
		// package.
		if (_loadingState == LoadingState.Loaded || _loadingState == LoadingState.Loading)
		{
			line.Load(_loadedLanguage, true, false);
		}
	}

	/// <summary>
	/// Removing a line does not unload it.
	/// </summary>
	public void RemoveLine(DialogLine line)
	{
		_lines.Remove(line);
	}

	/// <summary>
	/// Returns early if the package is already loaded or loading, so a call with a different
	/// language is ignored until the package is unloaded.
	/// </summary>
	public void Load(SystemLanguage lang = SystemLanguage.Unknown)
	{
		Debug.Log("Loading package: " + name);

		if (_loadingState == LoadingState.Loading || _loadingState == LoadingState.Loaded)
			return;

		foreach (DialogLine line in _lines)
		{
			line.Load(lang, false, false);		
		}

		_loadedLanguage = lang;

		_loadingState = LoadingState.Loaded;

		Debug.Log("Done Loading package: " + name);
	}

	/// <summary>
	/// Outside play mode no coroutine is started. The load runs synchronously and null is returned.
	/// </summary>
	public Coroutine LoadAsync(SystemLanguage lang = SystemLanguage.Unknown)
	{
		if (Application.isPlaying)
		{
			return YieldHelper.StartCoroutine(_LoadAsync(lang));
		}
		else
		{
			Load(lang);
			return null;
		}
	}

	IEnumerator _LoadAsync(SystemLanguage lang = SystemLanguage.Unknown)
	{
		if (_loadingState == LoadingState.Loading || _loadingState == LoadingState.Loaded)
			yield break;

		// State is set to Loading before the first yield, so a second call during loading exits
		// early; an unload during loading ends the load.
		_loadingState = LoadingState.Loading;

		_loadedLanguage = lang;

		for (int i = 0; i < _lines.Count && _loadingState == LoadingState.Loading; i++)
		{
			// Each line's load result is yielded, so the lines load one after another.
			yield return _lines[i].Load(lang, true, false);
		}

		// Becomes Loaded only if no unload happened during the load. Otherwise the state set by
		// the unload stands.
		if (_loadingState == LoadingState.Loading)
			_loadingState = LoadingState.Loaded;
	}

	public void Unload()
	{
		// Unloading while Loading is allowed. It sets the state to None, which ends a running
		// LoadAsync loop.
		if (_loadingState == LoadingState.None || _loadingState == LoadingState.Unloading)
			return;

		foreach (DialogLine line in _lines)
		{
			line.Unload();
		}

		_loadingState = LoadingState.None;
	}

	public Coroutine UnloadAsync()
	{
		if (Application.isPlaying)
		{
			return YieldHelper.StartCoroutine(_UnloadAsync());
		}
		else
		{
			Unload();
			return null;
		}
	}

	IEnumerator _UnloadAsync()
	{
		if (_loadingState == LoadingState.None || _loadingState == LoadingState.Unloading)
			yield break;

		_loadingState = LoadingState.Unloading;

		// Unloads one line per frame.
		for (int i = 0; i < _lines.Count; i++)
		{
			_lines[i].Unload();
			yield return null;
		}

		_loadingState = LoadingState.None;
	}
}
