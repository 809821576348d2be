/*
 * Holds the serialized record of one build: target version, stage, date string, increment counter,
 * the scheme used and a scene list. All but the public increment field are exposed through
 * read-only properties, and buildVersion combines them into a version label whose suffix depends
 * on the stage.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class BuildData {

	public string targetVersion { get { return _targetVersion; } }
	public BuildStage buildStage { get { return _stage; } }
	public string stringDate { get { return _stringDate; } }
	public int increment { get { return _increment; } }
	public BuildScheme scheme { get { return _schemeUsed; } }

	/// <summary>
	/// Like sceneList, this returns a new copy of the stored list, so callers cannot change the
	/// stored scenes through it.
	/// </summary>
	public List<string> outOfDateSceneList { get { return new List<string>(_sceneStrings); } }

	[SerializeField, HideInInspector]
	BuildStage _stage;

	[SerializeField, HideInInspector]
	public int _increment = 0;

	[SerializeField, HideInInspector]
	BuildScheme _schemeUsed = null;

	[SerializeField, HideInInspector]
	string _targetVersion = "0.0.1";
	[SerializeField, HideInInspector]
	string _stringDate = "00000000";
	[SerializeField, HideInInspector]
	List<string> _sceneStrings = new List<string>();

	public string buildVersion {
		get {
			string stringBuild = _targetVersion;

			switch (_stage) {
				case BuildStage.Dev:
					// D3 pads to three digits, so the defaults with increment 7 give
					// 0.0.1_00000000_007. Any stage not listed here returns the target version
					// unchanged.
					stringBuild += "_" + _stringDate + "_" + _increment.ToString("D3");
					break;
				case BuildStage.Alpha:
					stringBuild += "a" + _stringDate + "_" + _increment.ToString("D3");
					break;
				case BuildStage.Beta:
					stringBuild += "b" + _stringDate + "_" + _increment.ToString("D3");
					break;
				case BuildStage.Final:
					// Final omits the date and does not pad, so increment 7 gives 0.0.1f7.
					stringBuild += "f" + _increment.ToString();
					break;
			}

			return stringBuild;
		}
	}

	public List<string> sceneList { get { return new List<string>(_sceneStrings); } }

}
