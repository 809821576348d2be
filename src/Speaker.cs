/*
 * Plays a dialog line on a character. It shows a subtitle, spawns a colored speech bubble anchored
 * to the head bone or to the object, plays the line's audio clip, and schedules StopDialog after
 * the given or derived duration. Only one line plays at a time, and starting another stops the
 * current one first. It also manages a separate thought bubble, and a static field records the
 * last speaker that played a DialogLine.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class Speaker : MonoBehaviour
{
	Subtitle _currentSubtitle;
	float _baseVolume = 1f;
	public SpeakerBubble speakerBubblePrefab;
	public ThoughtBubble thoughtBubblePrefab;
	SpeakerBubble _currentBubble;
	bool _isPlaying = false;
	public bool isPlaying { get { return _isPlaying; } }

	public string characterName = string.Empty;

	public Color bubbleColor = Color.green;
	
	static Speaker _latestSpeaker = null;
	public static Speaker latestSpeaker
	{
		get{ return _latestSpeaker; }
	}

	/// <summary>
	/// Adds an AudioSource if one is missing and records its starting volume as the base for
	/// per-line multipliers.
	/// </summary>
	void Awake() 
	{
		if (GetComponent<AudioSource>() == null) 
		{
			gameObject.AddComponent<AudioSource>();
		}

		_baseVolume = GetComponent<AudioSource>().volume;
	}

	// Workaround for a strange bug with the iOS audio.
	void Start()
	{
		gameObject.GetComponent<AudioSource>().enabled = false;
		gameObject.GetComponent<AudioSource>().enabled = true;
	}

	public void PlayDialog(DialogLine dlg, float duration)
	{
		if (_isPlaying)
		{
			StopDialog();
		}

		_isPlaying = true;
		
		if (dlg.audioClip == null || PlayerPrefs.GetInt("subtitles_on", 0) > 0)
		{
			_currentSubtitle = GameObject.Instantiate<Subtitle>(GlobalValueManager.main.defaultSubtitle);

			string str;

			if (string.IsNullOrEmpty(dlg.character))
			{
				str = dlg.text;
			}
			else
			{
				// The character name is tinted with the bubble color brightened by 32 per channel,
				// clamped to 255 and written as two-digit hex. For example, pure green (0,1,0)
				// gives 20FF20.
				str = "<color=#" + Mathf.Clamp((int) (bubbleColor.r * 255) + 32, 0, 255).ToString("X2") + Mathf.Clamp((int) (bubbleColor.g * 255) + 32, 0, 255).ToString("X2") + Mathf.Clamp((int) (bubbleColor.b * 255) + 32, 0, 255).ToString("X2") + ">" + dlg.character + "</color>: " + dlg.text;
			}

			_currentSubtitle.Show(str);
		}

		if (speakerBubblePrefab != null)
		{
			if (_currentBubble != null) _currentBubble.Close();
			_currentBubble = GameObject.Instantiate<SpeakerBubble>(speakerBubblePrefab);

			if (GetComponent<Animator>() != null)
			{
				_currentBubble.pivotPoint = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
			}
			else
			{
				_currentBubble.pivotPoint = transform;
			}

			_currentBubble.Animate();
			_currentBubble.SetColor(bubbleColor);

			// A speaker facing negative x gets a mirrored bubble.
			if (transform.forward.x < 0)
			{
				_currentBubble.flip = true;
			}
		}


		// Values at or below 0.009 count as unset and mean full volume, so a zero multiplier never
		// mutes the line.
		float volumeMultiplier = dlg[dlg.loadedLanguage].volumeMultiplier;

		if (volumeMultiplier <= 0.009f)
		{
			volumeMultiplier = 1f;
		}

		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().clip = dlg.audioClip;
		// Scaled from the volume recorded in Awake, so repeated lines don't compound the
		// multiplier.
		GetComponent<AudioSource>().volume = _baseVolume * volumeMultiplier;
		GetComponent<AudioSource>().Play();

		// A duration at or below 0.01 is derived: the clip length if there is audio, otherwise one
		// second plus one per 15 characters, with a minimum of 1.5. So 30 characters give 3
		// seconds and 6 characters give 1.5.
		if (duration <= 0.01f)
		{
			if (dlg.audioClip != null)
			{
				duration = dlg.audioClip.length;
			}
			else
			{
				duration = Mathf.Max(1.0f + (dlg.text.Length / 15.0f), 1.5f);
			}
		}

		_latestSpeaker = this;
		Invoke("StopDialog", duration);
	}

	/// <summary>
	/// Plays bare text. It shows only a subtitle, parented to the first CanvasScaler found and
	/// placed 15 units up, with no bubble, no audio and no update of latestSpeaker.
	/// </summary>
	public void PlayDialog(string dlg, float duration)
	{
		if (_isPlaying)
		{
			StopDialog();
		}

		_isPlaying = true;
		
		_currentSubtitle = GameObject.Instantiate<Subtitle>(GlobalValueManager.main.defaultSubtitle);
		_currentSubtitle.transform.parent = FindObjectOfType<CanvasScaler>().transform;
		_currentSubtitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 15f);
		_currentSubtitle.Show(dlg);

		Invoke("StopDialog", duration);
	}

	/// <summary>
	/// Runs through Invoke when the duration ends, or directly. CancelInvoke stops a pending timed
	/// call from firing after an early stop. The subtitle is destroyed a second later, which leaves
	/// time for its fade-out.
	/// </summary>
	public void StopDialog()
	{
		if (_isPlaying)
		{
			_isPlaying = false;
			CancelInvoke("StopDialog");
			GetComponent<AudioSource>().Stop();
			
			if (_currentSubtitle != null)
			{
				_currentSubtitle.Hide();
				Destroy(_currentSubtitle.gameObject, 1f);
			}

			if (_currentBubble != null) _currentBubble.Close();
		}
	}

	void OnDestroy() 
	{
		StopDialog();
	}

	public void ShowThoughtBubble(Sprite sprite)
	{
		// Does nothing while the global_isdemo flag is set.
		if (GlobalVariableManager.main.GetFlag("global_isdemo"))
		return;

		// Removes any existing thought bubble first, so only one is shown.
		HideThoughtBubble();
		_currentThoughtBubble = GameObject.Instantiate<ThoughtBubble>(thoughtBubblePrefab);
		_currentThoughtBubble.SetImage(sprite);

		if(transform.forward.x < 0)
		{
			_currentThoughtBubble.flip = true;
		}

		if (GetComponent<Animator>() != null)
		{
			_currentThoughtBubble.pivotPoint = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
		}
		else
		{
			_currentThoughtBubble.pivotPoint = transform;
		}
	}

	public void HideThoughtBubble()
	{
		if (_currentThoughtBubble != null)
		{
			Destroy(_currentThoughtBubble.gameObject);
		}
	}

	ThoughtBubble _currentThoughtBubble;
}
