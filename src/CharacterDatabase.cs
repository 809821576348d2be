/*
 * Finds the character ID whose entry resolves to a given live actor, on top of a shared singleton
 * database of character entries.
 */
using UnityEngine;

public class CharacterDatabase : SingletonDatabase<CharacterEntry>
{
    /// <summary>
    /// Scans the entries in order and returns the first ID whose runtime actor equals the given
    /// one; null input or no match gives an empty string.
    /// </summary>
    public string GetCharacterIDFromRuntimeActor(Actor actor)
    {
        if (actor == null)
            return string.Empty;

        foreach (CharacterEntry entry in _entries)
        {
            if (entry.runtimeActor == actor)
                return entry.id;
        }

        return string.Empty;
    }

    static CharacterDatabase _main = null;
    public static CharacterDatabase main { get { return getMain<CharacterDatabase>(ref _main); } }
}
