/*
 * Base for MonoBehaviours that have one shared instance. getMain returns the cached instance, or
 * else the first one found in the loaded scenes, or else a new one on a fresh GameObject or from a
 * prefab. It then sets hierarchy visibility and can keep the object across loads. In edit mode
 * with onlyInPlay it returns null.
 */
using UnityEngine;

public abstract class SingletonBehaviour : MonoBehaviour {

	bool _onlyInPlayMode = false;

	void OnValidate() {
		// Instances created with onlyInPlay log a message when validated outside play mode.
		if (_onlyInPlayMode && !Application.isPlaying) {
			Debug.Log("This object '" + gameObject.name + " should not exist in edit mode!");
		}
	}

	protected static T getMain<T>(ref T main_obj, bool hide = true, bool dontDestroy = false, bool onlyInPlay = false) where T : SingletonBehaviour {
		if (onlyInPlay && !Application.isPlaying) { return null; }
		if (main_obj == null) {
			main_obj = GameObject.FindObjectOfType<T>();
		}
		if (main_obj == null) {
			GameObject obj = new GameObject(typeof(T).ToString());
			main_obj = obj.AddComponent<T>();
			main_obj._onlyInPlayMode = onlyInPlay;
		}
		// Visibility is applied again on every call, so the latest hide argument takes effect even
		// for an existing instance.
		if (hide) {
			main_obj.Hide();
		}
		else {
			main_obj.Reveal();
		}
		if (dontDestroy) {
			GameObject.DontDestroyOnLoad(main_obj.gameObject);
		}
		return main_obj;
	}
	protected static T getMain<T>(ref T main_obj, T prefab, bool hide = true, bool dontDestroy = false, bool onlyInPlay = false) where T : SingletonBehaviour {
		if (onlyInPlay && !Application.isPlaying) { return null; }
		if (main_obj == null) {
			main_obj = GameObject.FindObjectOfType<T>();
		}
		if (main_obj == null) {
			main_obj = GameObject.Instantiate(prefab);
			if (main_obj == null) {
				// If instantiation gives nothing, falls back to the other overload, which creates
				// a plain component.
				main_obj = getMain(ref main_obj, hide, false, false);
			}
			main_obj._onlyInPlayMode = onlyInPlay;
		}
		if (hide) {
			main_obj.Hide();
		}
		else {
			main_obj.Reveal();
		}
		if (dontDestroy) {
			GameObject.DontDestroyOnLoad(main_obj.gameObject);
		}
		return main_obj;
	}

	protected void Reveal() {
		gameObject.hideFlags = HideFlags.None;
	}
	protected void Hide() {
		// HideInHierarchy only hides the object from the Hierarchy window; it still runs.
		gameObject.hideFlags = HideFlags.HideInHierarchy;
	}

}
