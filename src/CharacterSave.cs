/*
 * Serializable save record for one character: name and number, flag and jump lists, the last text
 * shown, choice and response readiness with two trackers starting at 1, and the user, CPU,
 * waiting-dialog and choice lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable()]
public class CharacterSave {
    // Save Game Stuff
    public string charName;
    public string phoneNumber;
    public List<string> charFlags = new List<string>();
    public List<string> charJumps = new List<string>();
    public string lastText;
    public bool charChoiceReady = false;
    public bool charShowChoice = false;
    public bool charResponseReady = false;
    public int charChoiceTraker = 1;
    public int charSetTraker = 1;
    public List<string> charUserLog = new List<string>();
    public List<string> charCpuLog = new List<string>();
    public List<string> dialogWaiting = new List<string>();
    public List<string> charChoices = new List<string>();
}
