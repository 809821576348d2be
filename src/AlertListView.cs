/*
 * Builds the scrolling list of alert rows from prefab instances and animates its scroll-to-top
 * button. Populate destroys every row and re-adds the log's entries through AddMessage, which the
 * controller also calls for each newly delivered alert. ScrollToTop tweens the ScrollRect with
 * iTween, and a user drag cancels that tween.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class AlertListView : MonoBehaviour, IBeginDragHandler, IEventSystemHandler
{
    private List<AlertView> alerts = new List<AlertView>();
    
    public AlertView alertViewPrefab;
    
    public ScrollRect scrollRect;
    
    [SerializeField]
    private Button scrollToTopButton;

    void Start()
    {
        // The button is wired only when both inspector references are set.
        if (scrollRect != null && scrollToTopButton != null)
        {
            scrollToTopButton.onClick.AddListener(ScrollToTop);
        }
    }
        
    public void Populate(AlertLog log)
    {
        foreach (AlertView view in alerts)
        {
            Destroy(view.gameObject);
        }
        alerts.Clear();
        
        // AddMessage puts each row on top, so walking the log forwards leaves the latest first.
        for (int i = 0; i < log.messages.Count; i++)
        {
            RecordedAlert alert = log.messages[i];
            AddMessage(alert.header, alert.message, alert.timestamp);
        }
    }
    
    public void AddMessage(string header, string message, DateTime time)
    {
        AlertView newView = Instantiate<AlertView>(alertViewPrefab);
        // The timestamp text is computed once here, so a row keeps the age it had when it was
        // created.
        newView.Setup(header.ToUpper(), message, Utilities.TimeSince(time));
        RectTransform rowTransform = newView.GetComponent<RectTransform>();
        rowTransform.SetParent(gameObject.transform);
        rowTransform.SetAsFirstSibling();
        // SetParent keeps the world transform by default, which can change the local scale, so the
        // scale is reset here.
        rowTransform.localScale = Vector3.one;
        alerts.Add(newView);
    }
    
    void ScrollToTop()
    {
        // Stopping first keeps repeated taps from running two tweens on the same value.
        iTween.Stop(scrollRect.gameObject);
        iTween.ValueTo(scrollRect.gameObject, iTween.Hash(
            "from", scrollRect.verticalNormalizedPosition,
            "to", 1f,
            "time", 0.2f,
            "onupdatetarget", gameObject,
            "onupdate", "OnScrollRectTweenUpdate",
            "easetype", iTween.EaseType.easeOutQuad
        ));
    }
    public void OnScrollRectTweenUpdate(float newValue)
    {
        scrollRect.verticalNormalizedPosition = newValue;
    }
    
    public void OnBeginDrag(PointerEventData data)
    {
        iTween.Stop(scrollRect.gameObject);
    }
}
