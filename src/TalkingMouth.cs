/*
 * Drives the Animator's MouthOpen float from the sound magnitude read each frame, mapped between
 * closedPercent and openPercent and eased toward it.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SampleAnalyzer))]
public class TalkingMouth : MonoBehaviour
{
	public float debug;

	float _curT;

	public float closedPercent = 0.1f;
	public float openPercent = 0.5f;

	Animator _anim;
	SampleAnalyzer _analyzer;

	void Awake()
	{
		_curT = closedPercent;
		_anim = GetComponent<Animator>();
		_analyzer = GetComponent<SampleAnalyzer>();
	}

	void Update()
	{
		float mag = _analyzer.GetCurrentMagnitude();

		// With 0.1 and 0.5, a magnitude of 0.5 gives 0.3; Mathf.Lerp clamps the magnitude to 0–1.
		float target = Mathf.Lerp(closedPercent, openPercent, mag);


		if (debug > 0f)
		{
			_curT = Mathf.Lerp(_curT, debug, Time.deltaTime * 10f);
		}
		else
		{
			_curT = Mathf.Lerp(_curT, target, Time.deltaTime * 10f);
		}
		_anim.SetFloat("MouthOpen", _curT);
	}
}
