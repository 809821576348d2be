using UnityEngine;

/// <summary>
/// Lazily resolved shared instance of the video database asset (Resources/SingletonAssets/VideoDatabase).
/// </summary>
public class VideoDatabase : SingletonDatabase<VideoEntry> {
	private static VideoDatabase _main = null;
	public static VideoDatabase main {
		get { return SingletonAsset.getMain(ref _main); }
	}
}
