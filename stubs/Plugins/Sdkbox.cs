// Stand-in for the SDKBOX Review plug-in (namespace Sdkbox, component Review), which asks the
// player to rate the app in the store. Own code written from the game's caller
// (FlipperGameManager: FindObjectOfType<Sdkbox.Review>() and Show(bool force)). A store prompt is
// never shown: the component records each request so that the host and the tests can read it.

using System.Collections.Generic;
using UnityEngine;

namespace Sdkbox
{
	public class Review : MonoBehaviour
	{
		/// <summary>The force flag of every Show call on this component, oldest first.</summary>
		public readonly List<bool> showRequests = new List<bool>();

		/// <summary>How many Show calls all Review components have had.</summary>
		public static int totalShowRequests;

		/// <summary>Asks for the rating prompt; force asks to show it whatever the usual conditions.</summary>
		public void Show(bool force)
		{
			showRequests.Add(force);
			totalShowRequests++;
			Debug.Log("Sdkbox.Review: rating prompt requested (force: " + force + "); not shown by the stand-in.");
		}
	}
}
