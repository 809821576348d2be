using UnityEngine;

/// <summary>
/// A sound that chat messages attach with [snd=name or id].
/// </summary>
[System.Serializable]
public class AudioEntry : DatabaseEntry {
	public AudioClip clip;
}
