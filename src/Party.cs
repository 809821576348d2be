/*
 * Holds the IDs of the characters in the player's party in a single lazily created instance,
 * reached through static methods that all go through main. Creating the instance registers it with
 * SaveUtility under "Party", so the list is saved and restored through its JSON methods.
 */
using System.Collections.Generic;

public class Party : ISaveable {

    /// <summary>
    /// Keeps insertion order; AddToParty never adds a duplicate.
    /// </summary>
    List<string> _partyMembers = new List<string>();

    public Party () {
        // Done in the constructor, so the first static call both creates and registers the party.
        SaveUtility.RegisterSaveable("Party", this);
    }

    static Party _main = null;
    static Party main {
        get
        {
            if (_main == null)
            {
                _main = new Party();
            }
            return _main;
        }
    }

    /// <summary>
    /// Returns a copy of the party members.
    /// </summary>
    public static List<string> GetPartyMembers() {
        // Callers get a copy, so changing it does not change the party.
        return new List<string>(main._partyMembers);
    }

    public static void AddToParty(string characterID) {
        // Null or empty IDs, IDs already present and IDs with no CharacterDatabase entry are all
        // ignored.
        if (!string.IsNullOrEmpty(characterID)) {

            if (!main._partyMembers.Contains(characterID)) {

                if (CharacterDatabase.main.GetEntry(characterID) != null) {
                    main._partyMembers.Add(characterID);
                }
            }
        }
    }

    public static void RemoveFromParty(string characterID) {
        // Removing an ID that is not in the party does nothing.
        if (main._partyMembers.Contains(characterID)) {
            main._partyMembers.Remove(characterID);
        }
    }

    public static bool IsInParty(string characterID) {
        return main._partyMembers.Contains(characterID);
    }

    public static void ClearParty() {
        main._partyMembers.Clear();
    }

    public string SaveStateToJSON() {
        DataHelper dh = new DataHelper();

        dh.SetList("party_members", _partyMembers);

        return dh.ToJSON();
    }

    public void LoadStateFromJSON(string json) {
        DataHelper dh = new DataHelper(json);

        // Replaces the whole list with the loaded one.
        _partyMembers = dh.GetList<string>("party_members");
    }

    public void ResetState() {
        // Empties the list in place.
        _partyMembers.Clear();
    }
}
