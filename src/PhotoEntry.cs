using UnityEngine;

/// <summary>
/// A photo that chat messages show inline with [img=name or id] and the gallery lists.
/// </summary>
[System.Serializable]
public class PhotoEntry : DatabaseEntry {
	public Sprite image;
}
