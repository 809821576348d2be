using UnityEngine;

/// <summary>
/// Lazily resolved shared instance of the audio database asset (Resources/SingletonAssets/AudioDatabase).
/// </summary>
public class AudioDatabase : SingletonDatabase<AudioEntry> {
	private static AudioDatabase _main = null;
	public static AudioDatabase main {
		get { return SingletonAsset.getMain(ref _main); }
	}
}
