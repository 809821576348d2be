/*
 * Keeps, per character ID, the scene, position and facing of non-player characters in a static
 * dictionary that is saved to and loaded from JSON. SetPersistance records an NPC and
 * RemovePersistance drops it. SpawnPersistantCharacters, run for the active scene, uses the
 * records of that scene to create the missing actors or to move the existing ones into place. The
 * single instance is made lazily through main, and the constructor registers it with SaveUtility.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo.Navigation2D;
using UnityEngine.SceneManagement;

public class CharacterPersistance : ISaveable
{
    public class CharacterLocation
    {
        public string characterID = string.Empty;
        public Vector3 position;
        public string scene = string.Empty;
        public Vector3 forward = Vector3.forward;
    }

    /// <summary>
    /// Static, so records outlive scene changes and are shared by every instance; there is one
    /// record per character ID.
    /// </summary>
    static Dictionary<string, CharacterLocation> characterPositions = new Dictionary<string, CharacterLocation>();
    static CharacterPersistance _main;

    /// <summary>
    /// Every construction registers under the same key; main makes only one instance, but a direct
    /// new would register again.
    /// </summary>
    public CharacterPersistance()
    {
        SaveUtility.RegisterSaveable("CharacterPersistance", this);
    }

    public static CharacterPersistance main
    {
        get
        {
            if (_main == null)
                _main = new CharacterPersistance();
            return _main;
        }
    }

    /// <summary>
    /// Only records whose scene name matches the active scene are used. If no actor with the
    /// prefab's name is registered, the prefab is instantiated at the saved position, turned to the
    /// saved forward. Otherwise the live actor is cast to NonPlayerCharacter, so it must be one, or
    /// the cast throws. It is then given the position as its destination, placed there on any
    /// surface type, and turned.
    /// </summary>
    public static void SpawnPersistantCharacters()
    {
        _ = main;   // registers first, so a profile loaded before hands over its state
        foreach (string id in characterPositions.Keys)
        {
            if (characterPositions[id].scene == SceneManager.GetActiveScene().name)
            {
                Debug.Log("Spawning persistent: " + id);

                CharacterEntry entry = CharacterDatabase.main.GetEntry(id);
                if (entry.runtimeActor == null)
                {
                    Object.Instantiate(entry.actorPrefab, characterPositions[id].position, Quaternion.LookRotation(characterPositions[id].forward));
                }

                else
                {
                    NonPlayerCharacter runtimeActor = (NonPlayerCharacter)entry.runtimeActor;
                    runtimeActor.SetDestination(characterPositions[id].position, true);
                    runtimeActor.agentRef.Place(characterPositions[id].position, NavMeshSurfaceType.Any, false);
                    runtimeActor.FaceDirection(characterPositions[id].forward);
                }
            }
        }
    }

    /// <summary>
    /// Any earlier record is replaced by a fresh one, so the latest call wins. The stored position
    /// is the actor's destination, not where it stands, so a walking NPC is saved at the point it
    /// was heading for.
    /// </summary>
    public void SetPersistance(NonPlayerCharacter actor)
    {
        string id = CharacterDatabase.main.GetCharacterIDFromRuntimeActor(actor);
        if(characterPositions.ContainsKey(id))
            characterPositions[id] = new CharacterLocation();
        else
            characterPositions.Add(id, new CharacterLocation());

        characterPositions[id].characterID = id;
        characterPositions[id].scene = SceneManager.GetActiveScene().name;
        characterPositions[id].position = actor.GetDestination();
        characterPositions[id].forward = actor.transform.forward;
    }

    /// <summary>
    /// Does nothing when the character has no record.
    /// </summary>
    public void RemovePersistance(NonPlayerCharacter actor)
    {
        string id = CharacterDatabase.main.GetCharacterIDFromRuntimeActor(actor);
        if (characterPositions.ContainsKey(id))
            characterPositions.Remove(id);
    }

    /// <summary>
    /// Each record becomes one flat map in the "characters" list, with each vector split into three
    /// float fields, e.g. position (1,0,2) is stored as "position.x" 1, "position.y" 0,
    /// "position.z" 2.
    /// </summary>
    public string SaveStateToJSON()
    {
        DataHelper data = new DataHelper();
        foreach (string id in characterPositions.Keys)
        {
            data.AddToList("characters", new Dictionary<string, object> {
                { "characterID", id },
                { "scene", characterPositions[id].scene },
                { "position.x", characterPositions[id].position.x },
                { "position.y", characterPositions[id].position.y },
                { "position.z", characterPositions[id].position.z },
                { "forward.x", characterPositions[id].forward.x },
                { "forward.y", characterPositions[id].forward.y },
                { "forward.z", characterPositions[id].forward.z } } );
        }

        return data.ToJSON();
    }

    /// <summary>
    /// Clearing first makes the loaded data replace all current records. Fields are read back with
    /// direct casts, so a missing key throws, and a repeated characterID makes Add throw.
    /// </summary>
    public void LoadStateFromJSON(string json)
    {
        characterPositions.Clear();

        DataHelper data = new DataHelper(json);
        List<Dictionary<string, object>> list = data.GetList<Dictionary<string, object>>("characters");
        foreach (Dictionary<string, object> item in list)
        {
            characterPositions.Add((string)item["characterID"], new CharacterLocation
            {
                characterID = (string)item["characterID"],
                scene = (string)item["scene"],
                position = new Vector3((float)item["position.x"], (float)item["position.y"], (float)item["position.z"]),
                forward = new Vector3((float)item["forward.x"], (float)item["forward.y"], (float)item["forward.z"])
            });
        }
    }

    /// <summary>
    /// Drops every record, so nothing is respawned until characters are recorded again.
    /// </summary>
    public void ResetState()
    {
        characterPositions.Clear();
    }
}
