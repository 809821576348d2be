/*
 * Holds four lists of load actions, one per stage of a zone transition. Each Execute method starts
 * a coroutine through YieldHelper that runs its list in order and returns that coroutine, so a
 * caller can yield on it until the stage ends.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace VelveZo.ZoneManagement
{
	[CreateAssetMenu(menuName = "VelveZo/Zone Transition")]
	public class ZoneTransitionSequence : ScriptableObject
	{

		public UnityEngine.Object transitionScene;

		public List<LoadAction> preloadActions = new List<LoadAction>();
		public List<LoadAction> criticalLoadActions = new List<LoadAction>();
		public List<LoadAction> finishLoadActions = new List<LoadAction>();
		public List<LoadAction> postloadActions = new List<LoadAction>();

		IEnumerator ExecuteActionList(List<LoadAction> actions)
		{
			foreach(LoadAction action in actions) {
				// A parallel action is started but not awaited, so the next action begins at once
				// and the stage can end before the parallel action does.
				if(action.parallel) {
					YieldHelper.StartCoroutine(action.Execute());
				} else {
					yield return YieldHelper.StartCoroutine(action.Execute());
				}
			}
		}

		public Coroutine ExecutePreload()
		{
			return YieldHelper.StartCoroutine(ExecuteActionList(preloadActions));
		}

		public Coroutine ExecuteCriticalLoad()
		{
			return YieldHelper.StartCoroutine(ExecuteActionList(criticalLoadActions));
		}

		public Coroutine ExecuteFinishLoad()
		{
			return YieldHelper.StartCoroutine(ExecuteActionList(finishLoadActions));
		}

		public Coroutine ExecutePostLoad()
		{
			return YieldHelper.StartCoroutine(ExecuteActionList(postloadActions));
		}
	}
}
