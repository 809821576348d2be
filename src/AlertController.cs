/*
 * Ties an AlertQueue of pending alerts to an AlertLog of delivered ones and to the alert list
 * view. Callers schedule alerts through the QueueAlert and PushAlert pass-throughs. This is a
 * plain class, so its owner must call Update regularly, and each call delivers the queue's head
 * once its time has passed. Delivery writes the log and raises the shared unread count, and
 * OnEnter zeroes that count and rebuilds the list from the log.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class AlertController
{
    public AlertLog log;
    public AlertQueue queue;
    public AlertListView view;
    
    public AlertController(AlertLog alertLog, AlertQueue alertQueue, AlertListView listView)
    {
        log = alertLog;
        queue = alertQueue;
        view = listView;
    }
    
    public void OnEnter()
    {
        FlipperGameManager.main.gameState.unreadAlerts = 0;
        view.Populate(log);
        // A ScrollRect's vertical position of 1 is the top, which is where the newest rows sit.
        view.scrollRect.verticalNormalizedPosition = 1f;
    }
    
    public void QueueAlert(string header, string message, float delay)
    {
        queue.QueueAlert(header, message, delay);
    }
    public void QueueAlert(string header, string message, System.DateTime time)
    {
        queue.QueueAlert(header, message, time);
    }
    public void PushAlert(string header, string message, float delay)
    {
        queue.PushAlert(header, message, delay);
    }
    public void PushAlert(string header, string message, DateTime time)
    {
        queue.PushAlert(header, message, time);
    }
    
    public void ClearQueue()
    {
        queue.Clear();
    }
    
    /// <summary>
    /// Uses immediate-mode GUILayout calls, so it only works when called during an OnGUI pass.
    /// </summary>
    public void DrawDebugGUI()
    {
        GUILayout.Label("CURRENT TIME: " + DateTime.Now.ToString());
        
        foreach (ScheduledAlerts alert in queue.queue)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(alert.time.ToString(), GUILayout.Width(120));
            GUILayout.Label(alert.message.ToString());
            GUILayout.EndHorizontal();
        }
    }
    
    /// <summary>
    /// Sends one alert to the log, the unread counter, the main menu check, the banner and the list
    /// view.
    /// </summary>
    void ProcessMessage(ScheduledAlerts alert)
    {
        log.Add(alert.header, alert.message, alert.time);
        FlipperGameManager.main.gameState.unreadAlerts++;
        FlipperGameManager.main.mainMenuManager.CheckForUnreadAlerts();
        FlipperGameManager.main.alertBanner.Show(alert.header, alert.message, alert.time);
        FlipperGameManager.main.alertListView.AddMessage(alert.header, alert.message, alert.time);
    }
    
    public void Update()
    {
        if(queue.first != null)
        {
            // Only the head is checked, so at most one alert is delivered per call; other alerts
            // that are already due are delivered on later calls.
            if(DateTime.Now >= queue.first.time)
            {
                ProcessMessage(queue.PopFirst());
            }
        }
    }
}
