/*
 * Runs a prompt of up to three TalkOption buttons placed at a pivot in the world. InitiateChoice
 * shows a button for each non-empty choice and may start a countdown. The first ready pick, a
 * cancel or the timeout fixes selected, and later picks are ignored. The object is destroyed four
 * seconds after a timeout, a cancel or End.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalkSelection : MonoBehaviour
{
    public TalkOption leftButton;
    public TalkOption topButton;
    public TalkOption rightButton;

    public Transform pivotPoint;

    private SelectedChoice _selected;

    /// <summary>
    /// -1 means no time limit; Update counts down only while the value is positive.
    /// </summary>
    private float _timeLeft = -1f;
    private float _totalTime = -1f;

    public SelectedChoice selected
    {
        get { return _selected; }
    }

    void Update()
    {
        if (_timeLeft > 0f && _selected == SelectedChoice.None)
        {
            _timeLeft -= Time.deltaTime;
            // Fades the prompt with an ease-in cubic. Half the time left gives 1 - 0.5^3 = 0.875,
            // and a quarter left gives 1 - 0.75^3, about 0.58.
            GetComponent<CanvasGroup>().alpha = 1f - Mathf.Pow(1f - Mathf.Clamp01(_timeLeft / _totalTime), 3f);
            // At zero it picks Else, which also ends the countdown because the selection is no
            // longer None.
            if (_timeLeft <= 0f)
            {
                SelectElse();
                if (_totalTime > 0f && pivotPoint.GetComponentInParent<PlayerCharacter>() != null)
                {
                }
            }
        }
    }

    /// <summary>
    /// Runs after movement so the prompt follows the pivot, 10 units toward -Z. Scaling with the
    /// orthographic size keeps its size on screen steady.
    /// </summary>
    void LateUpdate()
    {
        if (pivotPoint != null)
        {
            transform.position = pivotPoint.position - (Vector3.forward * 10f);
        }
        var cam = Camera.main;
        if (cam != null)
        {
            transform.localScale = Vector3.one * cam.orthographicSize * 0.0015f;
        }
    }

    public void Disperse()
    {
        topButton.Disperse();
        leftButton.Disperse();
        rightButton.Disperse();
    }

    public void Condense()
    {
        topButton.Condense();
        leftButton.Condense();
        rightButton.Condense();	
    }

    /// <summary>
    /// A null or empty string leaves that button out, and text is trimmed. Entrances are staggered:
    /// left at 0 s, right at 0.15 s, top at 0.3 s.
    /// </summary>
    public void InitiateChoice(string leftChoice, string rightChoice = "", string topChoice = "", float timeLimit = -1f)
    {
        _timeLeft = timeLimit;
        _totalTime = timeLimit;

        // Sets a screen-space position once, which LateUpdate then replaces each frame with the
        // pivot's world position.
        if (pivotPoint != null)
        {
            var screenPos = Camera.main.WorldToScreenPoint(pivotPoint.position);
            transform.position = new Vector3(screenPos.x, screenPos.y, 0);
        }

        if (leftChoice != string.Empty && leftChoice != null)
        { leftButton.EnableWithText(leftChoice.Trim(), 0f); }
        else
        { leftButton.DeactivateNow(); }

        if (topChoice != string.Empty && topChoice != null)
        { topButton.EnableWithText(topChoice.Trim(), 0.3F); }
        else
        { topButton.DeactivateNow(); }

        if (rightChoice != string.Empty && rightChoice != null)
        { rightButton.EnableWithText(rightChoice.Trim(), 0.15F); }
        else
        { rightButton.DeactivateNow(); }
    }

    /// <summary>
    /// Does nothing once a choice is made, so a late cancel cannot override a pick.
    /// </summary>
    public void Cancel()
    {
        if (_selected == SelectedChoice.None)
        {
            SelectElse();
        }
    }

    /// <summary>
    /// Has no guard of its own, so a direct call replaces any earlier selection.
    /// </summary>
    public void SelectElse()
    {
        _selected = SelectedChoice.Else;
        rightButton.Deactivate();
        topButton.Deactivate();
        leftButton.Deactivate();
        Destroy(gameObject, 4f);
    }

    public void SelectLeft()
    {
        // Ignored until the button has finished sliding in, after any earlier choice, and while
        // timeScale is zero.
        if (!leftButton.isReady || _selected != SelectedChoice.None || Time.timeScale <= Mathf.Epsilon) { return; }
        _selected = SelectedChoice.Left;
        // The other buttons take the current countdown fade before the group alpha returns to 1,
        // so they do not jump to full opacity while falling away.
        rightButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
        topButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
        rightButton.Deactivate();
        topButton.Deactivate();
        leftButton.Animate();
        GetComponent<CanvasGroup>().alpha = 1f;

        if (_totalTime > 0f && pivotPoint.GetComponentInParent<PlayerCharacter>() != null)
        {
        }
    }

    /// <summary>
    /// Same rules as SelectLeft, with the right button picked.
    /// </summary>
    public void SelectRight()
    {
        if (!rightButton.isReady || _selected != SelectedChoice.None || Time.timeScale <= Mathf.Epsilon) { return; }
        _selected = SelectedChoice.Right;
        leftButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
        topButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
        leftButton.Deactivate();
        topButton.Deactivate();
        rightButton.Animate();
        GetComponent<CanvasGroup>().alpha = 1f;

        if (_totalTime > 0f && pivotPoint.GetComponentInParent<PlayerCharacter>() != null)
        {
        }
    }

    /// <summary>
    /// Same rules as SelectLeft, with the top button picked.
    /// </summary>
    public void SelectTop()
    {
        if (!topButton.isReady || _selected != SelectedChoice.None || Time.timeScale <= Mathf.Epsilon) { return; }
        _selected = SelectedChoice.Top;
        rightButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
        leftButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
        rightButton.Deactivate();
        leftButton.Deactivate();
        topButton.Animate();
        GetComponent<CanvasGroup>().alpha = 1f;

        if (_totalTime > 0f && pivotPoint.GetComponentInParent<PlayerCharacter>() != null)
        {
        }
    }

    public void End()
    {
        // Unity's overloaded equality makes this false once the component has been destroyed.
        if (this != null && gameObject != null)
        { Destroy(gameObject, 4f); }
        // Only a button that ran Animate bursts; the others do nothing.
        topButton.AnimateOut();
        rightButton.AnimateOut();
        leftButton.AnimateOut();
    }
}
