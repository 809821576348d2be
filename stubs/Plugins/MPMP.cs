// Stand-in for the monoflow MPMP plug-in (namespace monoflow, component MPMP), a video player.
// Own code written from the game's caller (StoryBoard: Load, IsLoading, Play, IsPlaying, Stop).
// No video is decoded or drawn: a placeholder video of placeholderLength seconds plays, its time
// advancing with Time.deltaTime in Update, and it stops at the end unless looping.

using UnityEngine;

namespace monoflow
{
	public class MPMP : MonoBehaviour
	{
		/// <summary>The length in seconds of the placeholder video.</summary>
		public float placeholderLength = 3f;

		/// <summary>Whether the video starts again from the beginning when it reaches its end.</summary>
		public bool looping = false;

		bool _loading;
		int _loadFrame;
		bool _playing;
		float _time;

		/// <summary>
		/// Starts loading the video; it is ready from the next frame on (IsLoading is true until
		/// then). Loading again rewinds and stops the video.
		/// </summary>
		public void Load()
		{
			_playing = false;
			_time = 0f;
			_loading = true;
			_loadFrame = Time.frameCount;
		}

		/// <summary>True from Load until the frame after it.</summary>
		public bool IsLoading()
		{
			if (_loading && Time.frameCount > _loadFrame)
			{
				_loading = false;
			}
			return _loading;
		}

		/// <summary>
		/// Plays from the current time (the start after Load or Stop). A video not yet loaded is
		/// loaded at once.
		/// </summary>
		public void Play()
		{
			IsLoading();
			_loading = false;
			if (_time >= placeholderLength)
			{
				_time = 0f;
			}
			_playing = true;
		}

		public bool IsPlaying()
		{
			return _playing;
		}

		/// <summary>Stops playback and rewinds to the start.</summary>
		public void Stop()
		{
			_playing = false;
			_time = 0f;
		}

		void Update()
		{
			if (!_playing)
			{
				return;
			}
			_time += Time.deltaTime;
			if (_time >= placeholderLength)
			{
				if (looping && placeholderLength > 0f)
				{
					_time %= placeholderLength;
				}
				else
				{
					_time = placeholderLength;
					_playing = false;
				}
			}
		}
	}
}
