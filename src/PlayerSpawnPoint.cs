/*
 * Marks a place where the player character can be created. LevelLoader asks the manager for a
 * spawn point by name and calls Spawn, which instantiates the prefab, fires this trigger and, if
 * enterFrom is set, walks the character in. A spawn point flagged as default also acts as a
 * fallback: three seconds after start it spawns a player itself if none exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PlayerSpawnPoint : Trigger
{
    public string spawnPointName = string.Empty;

    public bool isDefault = false;

    public Transform enterFrom;

    private PlayerCharacter _characterRef;

    public PlayerCharacter characterRef
    {
        get
        {
            return _characterRef;
        }
    }

    /// <summary>
    /// Start runs as a coroutine and the three seconds are scaled time. Nothing happens if a player
    /// already exists or the loader is set to show the menu. It spawns at the manager's main spawn
    /// point, which is not necessarily this one.
    /// </summary>
    IEnumerator Start()
    {
        if (isDefault)
        {
            yield return new WaitForSeconds(3f);

            if (PlayerCharacter.main == null && LevelLoader.main.beginSceneOnLoad)
            {
                Debug.Log("Choosing default spawnPoint.");
                PlayerSpawnPoint spawn = PlayerSpawnPointManager.main.FindMainSpawnPoint();
                if (spawn != null)
                {
                    spawn.Spawn(GlobalValueManager.main.playerCharacterPrefab);
                }
                DelayedStartTrigger.TriggerAll();
            }
        }
    }


    void Update()
    {

    }

    public void Spawn(PlayerCharacter characterPrefab)
    {
        // One character per spawn point: once a spawn has succeeded, later calls do nothing while
        // the reference is set.
        if (_characterRef == null)
        {
            Vector3 spawnedPosition = transform.position;
            if (enterFrom != null)
            {
                spawnedPosition = enterFrom.position;
            }
            // With enterFrom set, the character appears there, faces this point's forward
            // direction, and then runs to this point's position.
            _characterRef = Instantiate(characterPrefab, spawnedPosition, transform.rotation);
            _characterRef.FaceDirection(transform.forward);

            TriggerUsed(TriggerState.Entered);

            if (enterFrom != null)
            {
                StartCoroutine(_CharacterRunTo());
            }
        }
    }

    IEnumerator _CharacterRunTo()
    {
        // Acts on PlayerCharacter.main rather than _characterRef, so the just-spawned character
        // must already be main.
        PlayerCharacter.main.SetEnabled(false);
        // Movement control and interaction stay disabled until isMoving turns false, then both are
        // restored.
        Interactable.EnableGlobalUse(false);
        PlayerCharacter.main.SetDestination(transform.position, false);
        while (PlayerCharacter.main.isMoving)
        {
            yield return null;
        }
        PlayerCharacter.main.SetEnabled(true);
        Interactable.EnableGlobalUse(true);
    }
}
