/*
 * Scrolls a credits panel upward over duration seconds while music plays. BeginAndWait is a
 * coroutine that starts the scroll and then yields until the elapsed time reaches duration. Update
 * advances that time each frame, and Skip, when allowed, jumps it to the end.
 */
using System.Collections;
using UnityEngine;
using VelveZo.NightScript;
using UnityEngine.UI;

public class ScrollingCredits : MonoBehaviour {
    public RectTransform scroll;
    public Button skipButton;

    public Script startMusic, stopMusic;

    public float duration = 60f;

    bool _moving, _skippable;
    float _time;
    Vector2 _startPos = Vector2.zero, _endPos = Vector2.zero;

    public IEnumerator BeginAndWait() {
        yield return StartCoroutine(_Begin());
        while (_time < duration) {
            yield return null;
        }
    }

    IEnumerator _Begin() {
        startMusic.Run();
        FlipperGameManager.SetStatusBarEnabled(false);
        yield return null;
        _moving = true;
        _startPos = -Vector2.up * 5f;
        // The end point moves the content past this panel's full height plus its own height and a
        // margin; a 1920-high panel with 3000-high content gives y = 4925.
        _endPos = Vector2.up * (GetComponent<RectTransform>().rect.height + scroll.rect.height + 5f);
        _time = 0f;
    }

	void Update () {
        if (_moving) {
            _time = Mathf.MoveTowards(_time, duration, Time.deltaTime);
            scroll.anchoredPosition = Vector2.Lerp(_startPos, _endPos, _time/duration);
            if (_time >= duration) {
                _moving = false;
                stopMusic.Run();
            }
        }
	}

    public void Skip() {
        if (_skippable) {
            _time = duration;
            _moving = false;
            stopMusic.Run();
        }
    }

    public void SetSkippable(bool skippable) {
        skipButton.gameObject.SetActive(skippable);
        _skippable = skippable;
    }
}
