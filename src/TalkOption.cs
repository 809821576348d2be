/*
 * A single choice button. It fades and slides in after a delay, can be pushed out to an offset and
 * pulled back, plays a pick animation, and falls away when dismissed. Positions come from the
 * local position saved in Awake plus pushedOutOffset, and iTween does all the movement. isReady
 * turns true only when the slide-in has finished, and Deactivate clears it again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TalkOption : MonoBehaviour
{
    private bool _isReady;
	
    public Image buttonImage;
    public Image background;
    public Text optionText;

    /// <summary>
    /// Time.time when Animate last ran; zero means never, in which case AnimateOut does nothing.
    /// </summary>
    float _timeAnimated;

    /// <summary>
    /// Records whether Disperse or Condense was called last, so a button enabled afterwards slides
    /// to the matching spot.
    /// </summary>
    private bool _isExpanded;

    public float tweenInTime = 0.45f;

    public Vector3 pushedOutOffset = Vector3.zero;

    public bool isReady
    {
        get { return _isReady; }
    }

    /// <summary>
    /// _outPos is only computed in DoEnableWithText.
    /// </summary>
    Vector3 _inPos = Vector3.zero; Vector3 _outPos = Vector3.zero;

    void Awake()
    {
        _inPos = transform.localPosition;
    }

    #region Optional

    public void Highlight(bool on)
    {
        if (on)
        {
            optionText.color = new Color(1f, 1f, 0.5f);
            optionText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }
        else
        {
            optionText.color = Color.white;
            optionText.transform.localScale = Vector3.one;
        }
    }

    #endregion
	
    public void EnableWithText(string text, float delay)
    {
        // A button hidden with DeactivateNow is active again before its coroutine starts.
        gameObject.SetActive(true);
        StartCoroutine(DoEnableWithText(text, delay));
    }

    /// <summary>
    /// Hides the background and text and makes the image transparent at once. After the delay it
    /// shows them, fades the image in over 0.25 s and the background group over 0.3 s, and eases
    /// the button up into place.
    /// </summary>
    private IEnumerator DoEnableWithText(string text, float delay)
    {
        optionText.text = text;
        gameObject.SetActive(true);
        background.gameObject.SetActive(false);
        optionText.gameObject.SetActive(false);
        buttonImage.CrossFadeAlpha(0f, 0f, false);
        // The inward resting spot is where the layout put the button when it woke, before any
        // slide or drop moved it; pushedOutOffset sets the outward one.
        _outPos = _inPos + pushedOutOffset;
        yield return new WaitForSeconds(delay);
        background.gameObject.SetActive(true);
        optionText.gameObject.SetActive(true);
        buttonImage.CrossFadeAlpha(1f, 0.25F, false);
        background.GetComponent<CanvasGroup>().alpha = 0f;
        StartCoroutine(background.GetComponent<CanvasGroup>().Fade(1f, 0.3F));
        // Starts 70 units below the inward spot, even when it will slide to the outward one.
        transform.localPosition = _inPos - Vector3.up * 70f;
        iTween.MoveTo(gameObject, iTween.Hash("position", _isExpanded ? _outPos : _inPos, "time", tweenInTime, "islocal", true, "easetype", iTween.EaseType.easeOutQuint));
        // Waits for the tween plus 25 ms before isReady turns true, so TalkSelection ignores
        // clicks made during the slide.
        yield return new WaitForSeconds(tweenInTime + 0.025f);
        _isReady = true;
        GetComponent<Animator>().SetTrigger("start");
    }

    public void Disperse()
    {
        _isExpanded = true;
        iTween.MoveTo(gameObject, iTween.Hash("position", _outPos, "time", .25F, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
    }

    public void Condense()
    {
        _isExpanded = false;
        iTween.MoveTo(gameObject, iTween.Hash("position", _inPos, "time", .25F, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
    }

    void Burst()
    {
        StartCoroutine(background.GetComponent<CanvasGroup>().Fade(0f, 0.5F));
    }

    public void Animate()
    {
        _timeAnimated = Time.time;
        buttonImage.CrossFadeAlpha(0f, 0.4F, false);
        iTween.ScaleBy(background.gameObject, iTween.Hash("amount", new Vector3(1.35f, 1.35f, 1.35f), "time", 0.7F, "delay", 0f,
                                                            "easetype", iTween.EaseType.easeOutQuint));
    }

    /// <summary>
    /// Bursts the background once the 0.7 s scale-up from Animate has run. Called 0.3 s after
    /// Animate, Burst runs 0.4 s later; at 0.7 s or more it runs at once.
    /// </summary>
    public void AnimateOut()
    {
        if (_timeAnimated > 0f)
        { Invoke("Burst", Mathf.Clamp01(0.7f - (Time.time - _timeAnimated))); }
    }

    /// <summary>
    /// Lets a button keep the group's current fade after TalkSelection resets its own alpha to 1.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        background.GetComponent<CanvasGroup>().alpha = alpha;
        buttonImage.color = buttonImage.color.WithAlpha(alpha);
    }

    /// <summary>
    /// Hides the button at once, without the animation used by Deactivate.
    /// </summary>
    public void DeactivateNow()
    {
        gameObject.SetActive(false);
        buttonImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Buttons that are already hidden are skipped. Otherwise it fades the background over 1 s and
    /// the image over 0.4 s. The button drops 60 to 80 units with a small random sideways drift and
    /// tilt.
    /// </summary>
    public void Deactivate()
    {
        if (!gameObject.activeSelf) { return; }
        _isReady = false;
        GetComponent<Animator>().StopPlayback();
        StartCoroutine(background.GetComponent<CanvasGroup>().Fade(0f, 1F));
        buttonImage.CrossFadeAlpha(0f, 0.4F, false);
        iTween.MoveTo(gameObject, iTween.Hash("position", transform.localPosition + new Vector3(Random.Range(-10f, 10f), Random.Range(-80f, -60f), 0f), "time", 1F, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
        iTween.RotateBy(background.gameObject, iTween.Hash("amount", new Vector3(0, 0, Random.Range(-0.06f, 0.06f)), "time", 1F, "islocal", true, "easetype", iTween.EaseType.easeInSine));
    }

}
