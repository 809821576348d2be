using System;

/// <summary>
/// Three replies offered to the player in a thread once triggerTime is reached. choiceMade is 0
/// until the player picks, then 1, 2 or 3 for choice1, choice2 or choice3.
/// </summary>
[System.Serializable]
public class ChatChoice
{
    /// <summary>
    /// The thread the choice belongs to.
    /// </summary>
    public string character = string.Empty;
    public string choice1 = string.Empty;
    public string choice2 = string.Empty;
    public string choice3 = string.Empty;
    public DateTime triggerTime = DateTime.Now;
    public int choiceMade = 0;
    public bool isCancelled = false;

    public ChatChoice(string thread, string c1, string c2, string c3, DateTime time)
    {
        character = thread;
        choice1 = c1;
        choice2 = c2;
        choice3 = c3;
        triggerTime = time;
    }
}
