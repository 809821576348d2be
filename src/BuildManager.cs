/*
 * Settings asset holding version numbers, stage and an output folder. It forwards version, scheme,
 * define and scene queries to its stored build record, and main loads the asset once through
 * SingletonAsset and caches it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildManager:SingletonAsset{
	static BuildManager _main = null;

	public static BuildManager main { get { return getMain(ref _main); } }

#region Settings Fields
	public int majorVersion;
	public int minorVersion;
	public int revision;
	public BuildStage stage;

	[SerializeField, HideInInspector]
	BuildData _buildData;
	public string buildsParentFolder = "C:/";

	public string fullVersionName { get { return _buildData.buildVersion; } }
	public List<string> customDefines { get { return new List<string>(_buildData.scheme.defines); } }
	public string schemeName { get { return _buildData.scheme.schemeName; } }
	public List<string> sceneList { get { return _buildData.sceneList; } }

	public static string GetArchiveName(BuildData data) {
		// Joins product name, target version, scheme name, date string and the increment padded to
		// three digits, separated by underscores.
		return Application.productName + "_" + data.targetVersion + "_" + data.scheme.schemeName + "_" + data.stringDate + "_" + data._increment.ToString("D3");
	}
#endregion
}
