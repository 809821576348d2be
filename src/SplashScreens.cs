/*
 * Shows a sequence of splash objects between fades, then hands over to the game by loading the
 * default save. Start halts any running level load, blacks out the screen instantly and hides
 * every splash object before the sequence runs. Static handlers for a user change or sign-out stop
 * time and show an OK screen whose confirmation unloads the game and clears the user-changed
 * state.
 */
using UnityEngine;
using System.Collections;

public class SplashScreens : MonoBehaviour
{

	[System.Serializable]
	public class SplashScreenImage
	{
		public GameObject splashObject;
		public float duration = 2f;
		public float postDuration = 0.25f;
		public Color fadeToColor = Color.black;
	}

	public bool skippable = true;
	public System.Collections.Generic.List<SplashScreenImage> screens = new System.Collections.Generic.List<SplashScreenImage>();
	private GameObject _currentScreen;

	public System.Collections.IEnumerator Start()
	{
		Application.targetFrameRate = 60;

		if (LevelLoader.isInit)
		{
			LevelLoader.main.StopCurrentLoad();
		}

		yield return ColorCard.FadeToBlack(0f);

		yield return new WaitForSeconds(0.1f);

		yield return new WaitForSeconds(0.1f);

		foreach (var screen in screens)
		{
			if (screen.splashObject != null)
				screen.splashObject.SetActive(false);
		}

		yield return StartCoroutine(SplashSequence());
	}

	System.Collections.IEnumerator SplashSequence()
	{
		yield return new WaitForSeconds(0.1f);

		foreach (var splash in screens)
		{
			// Only one splash object is active at a time; the previous one is hidden before the
			// next is shown.
			if (_currentScreen != null)
			{
				_currentScreen.SetActive(false);
				_currentScreen = null;
			}
			_currentScreen = splash.splashObject;
			// A missing object still gets its fades and durations, with nothing shown.
			if (_currentScreen != null)
			{
				splash.splashObject.SetActive(true);
			}

			yield return ColorCard.FadeToPicture(0.5f);

			float startTime = Time.time;
			// Counted with Time.time, so the wait follows the time scale.
			while (Time.time - startTime < splash.duration)
			{
				yield return null;
			}

			yield return ColorCard.FadeToColor(splash.fadeToColor, 0.5f);
			yield return new WaitForSeconds(splash.postDuration);
		}

		BeginGame();
	}

	static void BeginGame()
	{
		// Set before LoadGame so the load sees them.
		LevelLoader.main.showMenuOnLoad = true;
		LevelLoader.main.beginSceneOnLoad = false;

		SaveUtility.LoadGame(GlobalValueManager.main.defaultSaveKey);
	}


	static MessageScreen _screen = null;
	public MessageScreen currentScreen
	{
		get { return _screen; }
	}

	static bool _constrained;
	public static bool constrained
	{
		get { return _constrained; }
	}

	static bool _isInUserChangedState;
	public static bool isInUserChangedState
	{
		get { return _isInUserChangedState; }
	}

	public static void UserChanged()
	{
		// A time scale of 0 stops scaled time while the message is shown.
		Time.timeScale = 0f;
		_isInUserChangedState = true;

		_screen = MessageScreen.ShowOKScreen(GlobalValueManager.main.okMessage, "User Changed", "The current profile has changed. Now restarting the game.", "OK", () =>
		{
			SaveUtility.UnloadGame();
			_isInUserChangedState = false;
			return true;
		});
	}
	public static void UserSignOut()
	{
		Time.timeScale = 0f;
		_isInUserChangedState = true;

		_screen = MessageScreen.ShowOKScreen(GlobalValueManager.main.okMessage, "User Signed Out", "The current profile has been signed out. Now restarting the game.", "OK", () =>
		{
			SaveUtility.UnloadGame();
			_isInUserChangedState = false;
			return true;
		});
	}
}
