/*
 * Ties a character entry to an actor prefab and finds the live actor on each access by the
 * prefab's actorName.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CharacterEntry : DatabaseEntry
{
    public Actor actorPrefab;

    public Actor runtimeActor
    {
        get
        {
            if (actorPrefab != null)
                return Actor.GetActorWithName(actorPrefab.actorName);
            return null;
        }
    }
}
