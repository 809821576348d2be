using UnityEngine;

/// <summary>
/// Waits the given seconds of unscaled time, so it also ends while Time.timeScale is 0 (a pause
/// menu, a load started from a paused game).
/// </summary>
public class WaitForUnscaledSeconds : CustomYieldInstruction
{
	float _endTime;

	public WaitForUnscaledSeconds(float seconds)
	{
		_endTime = Time.unscaledTime + seconds;
	}

	public override bool keepWaiting
	{
		get { return Time.unscaledTime < _endTime; }
	}

	public static WaitForUnscaledSeconds Wait(float seconds)
	{
		return new WaitForUnscaledSeconds(seconds);
	}
}
