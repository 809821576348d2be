using UnityEngine;

public class SpeakerFinder : SingletonBehaviour
{
	static  SpeakerFinder _main = null;
	public static SpeakerFinder main { get { return getMain<SpeakerFinder>(ref _main, true, false, true); } }

	void Awake()
	{
		gameObject.AddComponent<Speaker>();
	}

	/// <summary>
	///  Use this to find speakers, so they don't have to be assigned in the inspector all the time
	/// </summary>
	public Speaker FindSpeaker(string name)
	{
		Speaker[] speakers = FindObjectsOfType<Speaker>();

		foreach (Speaker spk in speakers)
		{
			if (spk.characterName.ToLower() == name.ToLower())
			{
				return spk;
			}
		}

		// Matching ignores case; with no match, this object's own Speaker, added in Awake, is
		// returned as a default.
		return GetComponent<Speaker>();
	}
}
