using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

namespace VelveZo.ZoneManagement
{
	public class ZoneLoader
	{
		Zone _currentZone;

		public ZoneLoader()
		{
			//hack: this will become a singleton for now
			Validate();
		}

		public string currentZone { get { return (_currentZone == null) ? "[NONE]" : _currentZone.name; } }

		#region singleton
		static ZoneLoader _main = null;

		/// <summary>
		/// The first instance becomes _main and later ones never replace it. Returns whether this
		/// instance is the main one.
		/// </summary>
		bool Validate()
		{
			if(_main == null) {
				_main = this;
			}

			return _main == this;
		}

		public void Release()
		{
			// Only the main instance clears the slot, so releasing any other instance leaves _main
			// unchanged.
			if(_main == this) {
				_main = null;
			}

		}


		void AssertValidation()
		{
		}
		#endregion

		public void TransitionToZone(Zone zone, ZoneTransitionSequence loadSeq, Action<bool> callback)
		{
			AssertValidation();

			//unity uses 5.3 'deprecated' coroutines which is *really fucking dumb* in context with every other 
			//standard way of doing shit, so there has to be another class handling this garbage
			//apologies if there's a better way to do this
			YieldHelper.StartCoroutine(DoTransition(zone, loadSeq, callback));
		}

		private IEnumerator DoTransition(Zone zone, ZoneTransitionSequence loadSeq, Action<bool> callback)
		{
			// Stage order is preload, unload the old zone, critical load, start the scene loads,
			// finish load, record the zone, postload. Each yield waits for that stage's sequential
			// actions.
			yield return loadSeq.ExecutePreload();

			//unload current zone
			UnloadCurrent();

			//we should wait until all scenes are cleaned from memory before continuing to load
			yield return loadSeq.ExecuteCriticalLoad();

			//does this really need to be async? unclear how scene starting events
			//are resolved, but they will now be resolved before the next set of commands
			for(int i = 0; i < zone.sceneCount; i++) {
				// The loads are started but not awaited; the finish-load actions run while they
				// are still in progress.
				SceneManager.LoadSceneAsync(zone.sceneList[i], LoadSceneMode.Additive);
			}

			//we do have to wait a single frame for everything to be properly loaded, unfortunately.
			yield return loadSeq.ExecuteFinishLoad();

			// From here on, the next transition's UnloadCurrent treats these scenes as the current
			// zone.
			_currentZone = zone;

			yield return loadSeq.ExecutePostLoad();

			// The callback is always given true. It is never reached if a stage throws, and a null
			// callback throws here.
			callback(true);
		}

		void UnloadCurrent()
		{
			AssertValidation();

			// On the first transition there is no current zone, so nothing is unloaded.
			if(_currentZone == null) {
				return;
			}

			for(int i = 0; i < _currentZone.sceneCount; i ++) {
				Scene sc = _currentZone.GetScene(i);

				//NOTE: This has caused little exceptions for me in the past, shouldn't have any effect
				//in the long run because its exclusively an issue during Editor gameobject creation before
				//commencing with a new scene
				if(sc.isLoaded) {
					SceneManager.UnloadScene(sc.buildIndex);
				}
			}
			_currentZone = null;
		}
	}
}
