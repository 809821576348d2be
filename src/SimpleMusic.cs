/*
 * Music player that survives scene loads and fades itself out when another scene loads. It stays
 * for loads of the scene it started in and, unless fadeOverMenu is set, for scenes at build index
 * 3 or above. Otherwise it fades over fadeTime and destroys itself one second after the fade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class SimpleMusic:MonoBehaviour{
	const int FIRST_ACTUAL_SCENE = 3;

	public bool fadeOverMenu;
	public float fadeTime = 10.0f;

	private int _startedInLevel = -1;
	private bool _fading = false;

	void Awake(){
		_startedInLevel = SceneManager.GetActiveScene().buildIndex;
	}

	void Start(){
		// DontDestroyOnLoad only applies to root objects, so the object is detached from its
		// parent first.
		transform.SetParent(null);
		DontDestroyOnLoad(gameObject);
	}

	void OnLevelWasLoaded(int level){
		DontDestroyOnLoad(gameObject);

		if(level == _startedInLevel){ return; }
		
		if (!fadeOverMenu && level >= FIRST_ACTUAL_SCENE){ return; }
		if(!_fading){
			_fading = true;

			if(GetComponent<AudioSource>().isPlaying){
				GetComponent<AudioSource>().Fade(0.0f, fadeTime);
			}

			Destroy(gameObject, fadeTime+1.0f);
		}
	}
}
