using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace VelveZo.ZoneManagement
{
	//this encapsulates a couple scenes - should be used to quickly load up common groups of scenes

	[CreateAssetMenu(menuName = "VelveZo/Zone")]
	public class Zone : ScriptableObject
	{
		public List<string> sceneList = new List<string>();

		public int sceneCount { get { return sceneList.Count; } }

		public Scene GetScene(int i)
		{
			// GetSceneByName finds only loaded scenes. For any other scene it returns an invalid
			// Scene whose isLoaded is false. i must be within sceneCount.
			return SceneManager.GetSceneByName(sceneList[i]);
		}
	}
}
