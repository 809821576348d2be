/*
 * Groups the scripts running on one game object so they can be stopped, paused or resumed
 * together, and keeps a bookmark (a script plus a custom entry key) that can be run again later.
 * The nested manager is a lazily created singleton that holds bookmarks under a scene-and-object
 * key and persists them as JSON through SaveUtility. Each channel reads its bookmark back in Awake
 * by finding the script's game object by name. Scripts add themselves through RegisterScript, and
 * Update drops entries that are destroyed or no longer busy.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo.NightScript;
using UnityEngine.SceneManagement;

public class ScriptChannel : MonoBehaviour {

	#region ScriptChannelManager

	public class ScriptChannelManager : ISaveable {
		private static ScriptChannelManager _main = null;
		private Dictionary<string, ScriptChannelState> _savedStates = new Dictionary<string, ScriptChannelState>();

		public static ScriptChannelManager main {
			get {
				// Created on first access, and the constructor registers the instance with
				// SaveUtility, so creating it also hooks it into saving.
				if (_main == null) _main = new ScriptChannelManager();
				return _main;
			}
		}

		public ScriptChannelManager () {
			SaveUtility.RegisterSaveable("ScriptChannelManager", this);
		}

		public void SaveState (string scene, string gameObjectName, Script script, string entryPoint) {
			// The key is the scene name, an underscore and the object name; for example, scene
			// "Town" and object "Gate" give "Town_Gate".
			var channelname = scene + "_" + gameObjectName;
			var state = new ScriptChannelState();
			// Only the script's game object name is kept. Awake later resolves it with
			// GameObject.Find, which only finds active objects.
			state.scriptObject = script.gameObject.name;
			state.entryPoint = entryPoint;
			
			if (_savedStates.ContainsKey(channelname)) _savedStates[channelname] = state;
			else _savedStates.Add(channelname, state);
		}

		public void ClearState (string scene, string gameObjectName) {
			var channelname = scene + "_" + gameObjectName;
			if (_savedStates.ContainsKey(channelname)) _savedStates.Remove(channelname);
		}

		public void ClearAllStates () {
			_savedStates.Clear();
		}

		public ScriptChannelState RetrieveBookmark (string scene, string gameObjectName) {
			var channelname = scene + "_" + gameObjectName;
			if (_savedStates.ContainsKey(channelname)) return _savedStates[channelname];
			// A missing key yields an empty state rather than null, and Awake treats that as no
			// bookmark.
			return new ScriptChannelState();
		}

		#region Persistence
		
		public string SaveStateToJSON () {
			var helper = new DataHelper();
			foreach (var k in _savedStates.Keys) {
				var data = new DataHelper();
				data.SetValue<string>("scriptChannel", k);
				data.SetValue<string>("scriptObject", _savedStates[k].scriptObject);
				data.SetValue<string>("entryPoint", _savedStates[k].entryPoint);
				// Each bookmark becomes one entry of the "bookmarks" list, holding its key, object
				// name and entry key.
				helper.AddToList("bookmarks", data.data);
			}
			return helper.ToJSON();
		}

		public void LoadStateFromJSON (string json) {
			var helper = new DataHelper(json);
			var scriptChannelStates = helper.GetList("bookmarks");
			foreach (var s in scriptChannelStates) {
				var state = new DataHelper(s);
				var channelState = new ScriptChannelState();
				channelState.scriptObject = state.GetValue<string>("scriptObject", string.Empty);
				channelState.entryPoint = state.GetValue<string>("entryPoint", string.Empty);
				// Dictionary.Add throws on a key already present, so loading expects the states to
				// be empty first, for example after ResetState.
				_savedStates.Add(state.GetValue<string>("scriptChannel", string.Empty), channelState);
			}
		}

		public void ResetState () {
			_savedStates.Clear();
		}

		#endregion
		
	}
	
	public class ScriptChannelState {
		public string scriptObject = string.Empty;
		public string entryPoint = string.Empty;
	}

	#endregion
	
	private Script _bookmarkedScript;
	private string _bookmarkedEntry;
	private List<Script> _currentScriptsRunning = new List<Script>();
	
	private void Awake () {
		var state = ScriptChannelManager.main.RetrieveBookmark(SceneManager.GetActiveScene().name, gameObject.name);
		// Unity's null check means a missing object or a missing Script component leaves the
		// channel without a bookmark.
		var obj = string.IsNullOrEmpty(state.scriptObject) ? null : GameObject.Find(state.scriptObject);
		if (obj != null) { _bookmarkedScript = obj.GetComponent<Script>(); _bookmarkedEntry = state.entryPoint; }
	}

	private void Update () {
		for (int i=0; i<_currentScriptsRunning.Count; i++) {
			// Unity's == treats destroyed scripts as null. Scripts that are neither Running nor
			// Cancelling, paused ones included, are dropped too, and Script.Resume registers
			// itself again.
			if (_currentScriptsRunning[i] == null || !_currentScriptsRunning[i].isBusy) {
				_currentScriptsRunning.RemoveAt(i);
				// Step back so the element shifted into slot i is checked next.
				i--;
			}
		}
	}
	
	public void RegisterScript (Script script) { 
		if (!_currentScriptsRunning.Contains(script)) _currentScriptsRunning.Add(script);
	}
	
	public void StopChannel (bool soft, Script except = null) {
		for (int i=0; i<_currentScriptsRunning.Count; i++) {
			if (_currentScriptsRunning[i] != null && _currentScriptsRunning[i] != except) _currentScriptsRunning[i].Stop(soft);
		}
		// The exempt script is the only one kept registered. Every other entry is forgotten,
		// whether it was stopped softly or hard.
		if (except != null && _currentScriptsRunning.Contains(except)) {
			_currentScriptsRunning.Clear();
			_currentScriptsRunning.Add(except);
		}
		else _currentScriptsRunning.Clear();
	}

	public void PauseChannel (bool soft, Script except = null) {
		for (int i=0; i<_currentScriptsRunning.Count; i++) {
			if (_currentScriptsRunning[i] != null && _currentScriptsRunning[i] != except) _currentScriptsRunning[i].Pause(soft);
		}
	}

	public void ResumeChannel () {
		for (int i=0; i<_currentScriptsRunning.Count; i++) {
			if (_currentScriptsRunning[i] != null) _currentScriptsRunning[i].Resume();
		}
	}

    public void Bookmark (Script script, string entryPoint) {
        _bookmarkedScript = script;
        _bookmarkedEntry = entryPoint;
		// All stored states are cleared first, so across every scene and channel only the latest
		// bookmark is persisted.
		ScriptChannelManager.main.ClearAllStates();
		ScriptChannelManager.main.SaveState(SceneManager.GetActiveScene().name, gameObject.name, script, entryPoint);
    }

    public void RunBookmark() {
        if (_bookmarkedScript != null) {
            // RunFromEntryPoint returns false only when no custom entry node has this key.
            bool success = _bookmarkedScript.RunFromEntryPoint(_bookmarkedEntry);
            if (!success) Debug.LogWarning("Entry point '" + _bookmarkedEntry + "' not found on script '" + _bookmarkedScript + "'.", _bookmarkedScript.gameObject);
        }
    }

    public bool HasBookmark() {
        return _bookmarkedScript != null;
    }

    public void ClearBookmark () {
        _bookmarkedScript = null;
		_bookmarkedEntry = string.Empty;
		ScriptChannelManager.main.ClearState(SceneManager.GetActiveScene().name, gameObject.name);
    }
	
}
