/*
 * Turns the audio playing on an AudioSource into a loudness value each time GetCurrentMagnitude is
 * called. It caches the clip's decoded samples, averages a window around the playhead, maps that
 * average between floor and ceiling, and adds a smoothed rate of change. Clips that are not
 * decompressed on load give no data, so the result is then zero or a sine fallback.
 */
using UnityEngine;

public class SampleAnalyzer:MonoBehaviour{
	public AudioSource source;
	public int delaySamples = 0;

	[Range(100, 4000)]
	public int smoothness = 500;
	[Range(1, 20)]
	public int interval = 5;
	[Range(0, 1)]
	public float floor = 0.1f;
	[Range(0, 1)]
	public float ceiling = 0.6f;
	[Range(0, 4)]
	public float deltaWeight = 1.0f;

	public bool allowFaking = false;

	AudioSource _audio;

	AudioClip _currentClip;
	float _smoothDelta = 0.0f;
	float _lastValue = 0.0f;

	float[] _data;

	public void UpdateClipData(){
		if(_audio.clip != null){
			_currentClip = _audio.clip;
			// GetData provides sample data only for clips decompressed on load, so other load
			// types leave _data null.
			if(_audio.clip.loadType == AudioClipLoadType.DecompressOnLoad){
				// The size is samples times channels because the data is interleaved: 44100 stereo
				// samples give 88200 floats.
				_data = new float[_currentClip.samples * _currentClip.channels];
				_currentClip.GetData(_data, 0);
			}else{
				_data = null;
			}
		}
	}

	void Awake(){
		// A source assigned in the inspector takes precedence over the AudioSource on this object.
		_audio = (source == null ? GetComponent<AudioSource>() : source);
	}

	void Start(){
		UpdateClipData();
	}

	public float GetCurrentMagnitude(){
		if(!_audio.isPlaying){
			return 0.0f;
		}
			// Reloads when the clip has changed, and retries when no data was loaded before.
			if(_audio.clip != _currentClip || _data == null){
				UpdateClipData();
			}

		if(_data == null){
			if(allowFaking){
				// The fake value is |sin(8t)| of playback time, a steady pulse between 0 and 1.
				return Mathf.Abs(Mathf.Sin(_audio.time * 8.0f));
			}else{
				return 0.0f;
			}
		}
	
		// delaySamples looks behind the playhead. Until the clip has advanced that far, the output
		// is zero. The playhead counts samples per channel; the data holds them interleaved.
		int targetSample = (_audio.timeSamples - delaySamples) * _currentClip.channels;
		if(targetSample < 0 || targetSample >= _data.Length){
			return 0.0f;
		}

		float sampleSqrAvg = _data[targetSample];
		int averageStart = Mathf.Max(0, targetSample - smoothness);
		int averageEnd = Mathf.Min(_data.Length - 1, targetSample + smoothness); 

		// Counts the window's steps. With smoothness 500 and interval 5, away from the clip edges
		// the window is 1000 wide, giving 200 steps. The playhead sample enters raw, the stepped
		// samples enter as square roots of their magnitude, and the sum is divided by the step
		// count.
		int totalSamples = (averageEnd - averageStart)/interval;
		for(int i = averageStart; i < averageEnd; i += interval){
			sampleSqrAvg += Mathf.Sqrt(Mathf.Abs(_data[i]));
		}
		sampleSqrAvg /= totalSamples;

		// floor maps to 0 and ceiling to 1. With the defaults 0.1 and 0.6, an average of 0.35
		// gives (0.35 - 0.1) / 0.5 = 0.5.
		float outputNormal = Mathf.Clamp01(Mathf.InverseLerp(floor, ceiling, sampleSqrAvg));

		float outputDelta = outputNormal - _lastValue;

		// Lerp clamps its factor, so at 1/15 s per call or slower the smoothed delta equals the
		// newest change.
		_smoothDelta = Mathf.Lerp(_smoothDelta, outputDelta, Time.deltaTime * 15.0f);

		_lastValue = outputNormal;

		// Adding the weighted delta raises rising loudness and lowers falling loudness, and can
		// push the result outside 0 to 1.
		return outputNormal + (_smoothDelta * deltaWeight);
	}
}
