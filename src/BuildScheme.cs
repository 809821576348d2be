/*
 * Asset, creatable from the asset menu, that describes one build configuration: a name,
 * integer-coded platform, options and console deploy settings, a list of scene objects and a list
 * of define symbols. The integer settings sit in hidden serialized fields behind plain get/set
 * properties.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(menuName="VelveZo/Build Scheme")]
public class BuildScheme : ScriptableObject {

	public string schemeName;

	[SerializeField, HideInInspector]
	int _targetPlatform = 0;
	public int targetPlatform {
		get {
			return _targetPlatform;
		}
		set {
			_targetPlatform = value;
		}
	}

	[HideInInspector]
	[SerializeField]
	int _options = 0;
	public int options {
		get {
			return _options;
		}
		set {
			_options = value;
		}
	}

	[SerializeField, HideInInspector]
	int _xboxOneDeployMethod = 0;
	public int xboxOneDeployMethod {
		get {
			return _xboxOneDeployMethod;
		}
		set {
			_xboxOneDeployMethod = value;
		}
	}

	[SerializeField, HideInInspector]
	int _xboxOneSubtarget = 0;
	public int xboxOneSubtarget {
		get {
			return _xboxOneSubtarget;
		}
		set {
			_xboxOneSubtarget = value;
		}
	}

	[HideInInspector]
	public int launchRange = 3;

	[SceneObjectReference]
	public List<UnityEngine.Object> levels = new List<UnityEngine.Object>();
	public List<string> defines = new List<string>();

	/// <summary>
	/// Builds the names of the referenced scene objects in list order and skips empty slots, so the
	/// result can be shorter than levels.
	/// </summary>
	public List<string> levelNames {
		get {
			List<string> ret = new List<string>();
			
			foreach (var level in levels) {
				// Unity's null check also skips references whose asset is missing.
				if (level != null) {
					ret.Add(level.name);
				}
			}

			return ret;
		}
	}
}
