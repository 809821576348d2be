using UnityEngine;

/// <summary>
/// A video that chat messages show inline with [vid=name or id]; the chat bubble shows its
/// preview image.
/// </summary>
[System.Serializable]
public class VideoEntry : DatabaseEntry {
	public Sprite previewImage;
}
