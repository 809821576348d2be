/*
 * Asset singleton that holds serialized lists of scene names and scene objects. It hands out
 * copies of both lists and answers whether a name is in the name list. The two lists are stored
 * separately, and nothing here keeps them in step.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace VelveZo.Legacy
{
    public class SceneManager : SingletonAsset
	{
		static SceneManager _main = null;

        [SerializeField]
        List<string> _scenes = new List<string>();

        [SerializeField]
        List<Object> _sceneObjects = new List<Object>();

		public static SceneManager main {
			get {
				return getMain<SceneManager> (ref _main);
			}
		}

        public List<string> GetSceneNameList()
        {
            List<string> list = new List<string>();
            // Copies into a new list, so callers cannot change the asset's list.
            foreach (var scene in _scenes)
            {
                list.Add(scene);
            }
            return list;
        }

        public List<Object> GetSceneObjectList()
        {
            List<Object> list = new List<Object>();
            foreach (var scene in _sceneObjects)
            {
                list.Add(scene);
            }
            return list;
        }

        public bool IsScene(string sceneName)
        {
            // Exact, case-sensitive match against the name list only.
            return _scenes.Contains(sceneName);
        }

	}
}
