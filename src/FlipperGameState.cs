using UnityEngine;
using System.Collections.Generic;
using VelveZo.NightScript;

[System.Serializable]
public class ScriptState
{
    public int nodeID;
    public int scriptID = -1;
    public string scriptName = string.Empty;
}

[System.Serializable]
public class FlipperGameState
{
    public bool finishedSignUp = false;
    public List<CharacterChatLog> chatLogs = new List<CharacterChatLog>();
    public List<CharacterChatQueue> chatQueues = new List<CharacterChatQueue>();
    public List<ScriptState> scriptStates = new List<ScriptState>();
    public AlertLog alertLog = new AlertLog();
    public AlertQueue alertQueue = new AlertQueue();
    
    public List<string> additionalContacts = new List<string>();
    public List<ContactKnowledge> knowledgeList = new List<ContactKnowledge>();
    
    public List<string> photoKnowledgeID = new List<string>();
    public List<string> audioKnowledgeID = new List<string>();
    public List<string> videoKnowledgeID = new List<string>();
    
    public string globalVariables = "{}";
    public string userName = "Kevin";
    public string scriptPointer = string.Empty;
    public int unreadAlerts = 0;

    public List<string> unreadMessageNames = new List<string>();
    public List<string> unreadContactNames = new List<string>();
    public bool unreadAttachments = false;

    public static FlipperGameState Empty()
    {
        return new FlipperGameState();
    }
    
    public void SetScriptState(Object obj, int id)
    {
        if (obj.GetType() == typeof(VelveZo.NightScript.Script))
        {
            VelveZo.NightScript.Script scr = (VelveZo.NightScript.Script) obj;
            ScriptState newState = new ScriptState();
            newState.scriptName = scr.name;
            newState.nodeID = id;
            newState.scriptID = scr.GetID();
            if(!scriptStates.Exists((ScriptState s) => {
                return (s.scriptID == scr.GetID()) && (s.nodeID == id);
            }))
            {
                scriptStates.Add(newState);
            }
            else
            {
                Debug.LogError("Already saved state for " + newState.scriptID + " node " + newState.nodeID);
            }
        }
        else
        {
            Debug.LogError("Can't add, Not a script!");
        }
        
    }
    
    public void RemoveScriptState(Object obj, int id)
    {
        if (obj.GetType() == typeof(VelveZo.NightScript.Script))
        {
            VelveZo.NightScript.Script scr = (VelveZo.NightScript.Script) obj;
            if(scriptStates.Exists((ScriptState s) => {
                return (s.scriptID == scr.GetID()) && (s.nodeID == id);
            }))
            {
                scriptStates.Remove(scriptStates.Find((ScriptState s) => {
                    return (s.scriptID == scr.GetID()) && (s.nodeID == id);
                }));
            }
            else
            {
                Debug.Log("Could not find: " + obj.name + " scriptID: " + scr.GetID() + " node: + " + id);
            }
        }
        else
        {
            Debug.LogError("Can't remove, Not a script!");
        }
    }
    
    public void StartupSavedScriptState()
    {
        List<ScriptState> oldState = new List<ScriptState>(scriptStates);
        scriptStates.Clear();
        foreach (ScriptState state in oldState)
        {
            VelveZo.NightScript.Script scr = VelveZo.NightScript.Script.GetScript(state.scriptID);
            if(scr != null)
            {
                if(!scr.RunParallelFromNode(state.nodeID))
                {
                    scr.Run();
                }
            }
            else
            {
                Debug.LogError("Invalid script: " + state.scriptName + " node " + state.nodeID);
            }
        }
    }

    public CharacterChatLog GetOrCreateChatLog(string character)
    {
        foreach (CharacterChatLog log in chatLogs)
        {
            if(log.characterName == character)
            {
                return log;
            }
        }
        CharacterChatLog newLog = new CharacterChatLog(character);
        chatLogs.Add(newLog);
        return newLog;
    }
    
    public CharacterChatQueue GetOrCreateChatQueue(string character)
    {
        foreach (CharacterChatQueue queue in chatQueues)
        {
            if(queue.contactName == character)
            {
                return queue;
            }
        }
        CharacterChatQueue newQueue = new CharacterChatQueue(character);
        chatQueues.Add(newQueue);
        return newQueue;
    }
    
    public ContactKnowledge GetOrCreateKnowledge(string character)
    {
        foreach (ContactKnowledge knowledge in knowledgeList)
        {
            if(knowledge.charName == character)
            {
                return knowledge;
            }
        }
        ContactKnowledge newKnowledge = new ContactKnowledge(character);
        knowledgeList.Add(newKnowledge);
        return newKnowledge;
    }
    
    public void SetNotifications()
    {
        int isEnabled = PlayerPrefs.GetInt("notif_enabled_", 0);
        if (isEnabled == 0)
        {
            return;
        }
     
     #if UNITY_ANDROID
     SetAndroidNotification();
     #endif
    }
    
    private void SetMessageNotifications()
    {
        foreach (CharacterChatQueue queue in chatQueues)
        {
            ScheduledChatMessage scm = null;
            foreach (ScheduledChatMessage message in queue.queue)
            {
                if(scm == null)
                {
                    scm = message;
                }
                else
                {
                    if(message.time < scm.time)
                    {
                        scm = message;
                    }
                }
            }
            
            if (scm == null)
            {
                continue;
            }
            
            string contact = FlipperGameManager.main.contactKnowledge.CheckForName(scm.character);
            string text = "New message(s) from " + contact;
        }
    }
    
    private void SetAlertNotifications()
    {
        ScheduledAlerts sa = null;
        foreach (ScheduledAlerts alert in alertQueue.queue)
        {
            if(sa == null)
            {
                sa = alert;   
            }
            else
            {
                if(alert.time < sa.time)
                {
                    sa = alert;   
                }
            }
        }
        
        if (sa == null)
        {
            return;
        }
        
        string text = "New alert(s) have been received";
    }
    
    private void SetAndroidNotification()
    {
        System.DateTime earliestTime = System.DateTime.Now.AddYears(100);
        bool needsNotif = false;
        foreach (ScheduledAlerts alert in alertQueue.queue)
        {
            needsNotif = true;
            if(alert.time < earliestTime)
            {
                earliestTime = alert.time;   
            }    
        }
        foreach (CharacterChatQueue queue in chatQueues)
        {
            if(queue.first != null)
            {
                needsNotif = true;
                if(queue.first.time < earliestTime)
                {
                    earliestTime = queue.first.time;   
                }
            }
        }
        if (!needsNotif)
        {
            return;
        }
        
        long sec = System.Convert.ToInt64((earliestTime - System.DateTime.Now).TotalSeconds);
        AndroidLocalNotification.SendNotification(8, sec, "ECorp Messaging", "You have new message(s)", Color.black, true, true, true, string.Empty, AndroidLocalNotification.NotificationExecuteMode.ExactAndAllowWhileIdle);
    }

    public void ClearNotifications()
    {
        // SetAndroidNotification schedules one notification, id 8, for the earliest of these.
        foreach (CharacterChatQueue queue in chatQueues)
        {
            foreach (ScheduledChatMessage scm in queue.queue)
            {
                AndroidLocalNotification.CancelNotification(8);
            }
        }
        foreach (ScheduledAlerts alert in alertQueue.queue)
        {
            AndroidLocalNotification.CancelNotification(8);
        }
        
    }
}
