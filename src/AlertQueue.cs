/*
 * Holds pending alerts in a list whose front is the next one to deliver. QueueAlert appends each
 * alert at a time strictly after the current last entry, so appended alerts stay in time order.
 * PushAlert inserts at the front with its own time and makes no ordering check. The controller
 * uses first, PopFirst and Clear to deliver and drop alerts.
 */
using System.Collections.Generic;
using System;

[System.Serializable]
public class AlertQueue
{
    public List<ScheduledAlerts> queue = new List<ScheduledAlerts>();

    public DateTime latest
    {
        get 
        {
            // With an empty queue the baseline is now, so delays count from the present.
            DateTime lastTime = DateTime.Now;
            if (queue.Count > 0)
            {
                lastTime = queue[queue.Count - 1].time;
            }
            return lastTime;
        }    
    }
    
    public void Sort()
    {
        queue.Sort((ScheduledAlerts left, ScheduledAlerts right)=>
        {
            if (left.time < right.time)
            {
                //left goes before right
                return -1;
            }
            if (left.time > right.time)
            {
                //right goes before left
                return 1;
            }
            //left and right are the same
            return 0;
        });
    }

    public void QueueAlert(string header, string message, float delay)
    {
        // The delay counts from the last queued alert, not from now: with the last alert at
        // 10:00:00, a delay of 5 gives 10:00:05.
        QueueAlert(header, message, latest.AddSeconds(delay));  
    }
    public void QueueAlert(string header, string message, DateTime time)
    {        
        // A time that is not after the last entry, or any time while skipWaitTimes is set, becomes
        // one second after it; with the last entry at 10:00:05, asking for 10:00:02 gives
        // 10:00:06.
        if(time <= latest || FlipperGameManager.main.skipWaitTimes)
        {
            time = latest.AddSeconds(1);
        }
        ScheduledAlerts alert = new ScheduledAlerts(header, message, time);
        queue.Add(alert);
    }
    public void PushAlert(string header, string message, float delay)
    {
        PushAlert(header, message, DateTime.Now.AddSeconds(delay));
    }    
    public void PushAlert(string header, string message, DateTime time)
    {
        ScheduledAlerts alert = new ScheduledAlerts(header, message, time);
        queue.Insert(0, alert);
    }

    
    public ScheduledAlerts first
    {
        get
        {
            return queue.Count > 0 ? queue[0] : null;
        }
    }
    
    public ScheduledAlerts last
    {
        get
        {
            return queue.Count > 0 ? queue[queue.Count - 1] : null;
        }
    }
    
    public ScheduledAlerts PopFirst()
    {
        if (queue.Count > 0)
        {
            ScheduledAlerts alert = queue[0];
            queue.RemoveAt(0);
            return alert;
        }
        return null;
    }
    
    public void Clear()
    {
        queue.Clear();
    }
}
