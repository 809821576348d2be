using UnityEngine;

/// <summary>
/// Lazily resolved shared instance of the photo database asset (Resources/SingletonAssets/PhotoDatabase).
/// </summary>
public class PhotoDatabase : SingletonDatabase<PhotoEntry> {
	private static PhotoDatabase _main = null;
	public static PhotoDatabase main {
		get { return SingletonAsset.getMain(ref _main); }
	}
}
