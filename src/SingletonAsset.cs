/*
 * getMain loads a subclass's asset from Resources/SingletonAssets by its full type name on first
 * use and caches it in the given static field.
 */
using UnityEngine;

public class SingletonAsset : ScriptableObject {

	protected static T getMain<T>(ref T staticRef) where T : SingletonAsset {
		T main = staticRef;
		
		if (main == null) {
			main = Resources.Load<T>("SingletonAssets/" + typeof(T).ToString());
			staticRef = main;
		}
		
		return main;
	}

}
