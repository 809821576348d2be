/*
 * Instantiates a prefab at this transform, capped by maxSimultaneousSpawns, on a schedule: on
 * first enable, once in Start when timed, or on request through Spawn. Destroyed objects are
 * dropped from its records when the list or last object is read.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spawner : MonoBehaviour
{
	public enum SpawnSchedule
	{
		OnceOnStart,
		Timed,
		Implicit,
		ExplicitOnce,
		ExplicitAny
	}

	public GameObject spawnPrefab;

	public bool allowForeignSpawns = true;
	public int maxSimultaneousSpawns = 1;

	public SpawnSchedule spawnSchedule;
	[Range(0.02f, 100f)]
	public float timeInterval = 1f;
	

	List<GameObject> _spawnedObjects = new List<GameObject>();
	public List<GameObject> spawnedObjects
	{
		get
		{
			CleanSpawnRecords();
			// A copy, so callers cannot change the records.
			return new List<GameObject>(_spawnedObjects);
		}
	}

	public GameObject lastSpawnedObject
	{
		get
		{
			CleanSpawnRecords();
			if (_spawnedObjects.Count > 0)
			{
				return _spawnedObjects[_spawnedObjects.Count - 1];
			}
			return null;
		}
	}
	
	bool _hasSpawned = false;

	float _lastSpawnTime = 0f;

	protected virtual void Start()
	{
		if (spawnSchedule == SpawnSchedule.Timed)
		{
			// _lastSpawnTime starts at 0, so this spawns only when Time.time already exceeds
			// timeInterval; with interval 1 at time 0.5 nothing spawns.
			if (Time.time - _lastSpawnTime > timeInterval)
			{
				DoSpawn();
			}
		}
	}

	void OnEnable()
	{
		if (spawnSchedule == SpawnSchedule.OnceOnStart)
		{
			// _hasSpawned stops a second spawn when the component is enabled again.
			if (!_hasSpawned)
			{
				DoSpawn();	
			}
		}
	}

	public GameObject Spawn()
	{
		GameObject result = null;
		switch (spawnSchedule)
		{
			case SpawnSchedule.ExplicitAny:
				result = DoSpawn();
				break;
			case SpawnSchedule.ExplicitOnce:
				if (!_hasSpawned)
				{
					result = DoSpawn();
				}
				else
				{
					Debug.LogWarning("Tried to spawn from a spawner that only allows one spawn!");
				}
				break;
			default:
				Debug.LogWarning("Tried to spawn from a spawner not set to spawn publicly!");
				break;
		}

		return result;
	}

	protected GameObject DoSpawn()
	{
		if (spawnPrefab != null)
		{
			// The count includes destroyed objects until a getter cleans the list.
			if (_spawnedObjects.Count < maxSimultaneousSpawns)
			{
				GameObject spawned = Instantiate(spawnPrefab, transform.position, transform.rotation);
				_spawnedObjects.Add(spawned);

				_hasSpawned = true;
				_lastSpawnTime = Time.time;
				return spawned;
			}
		}
		return null;
	}

	void CleanSpawnRecords()
	{
		for (int i = 0; i < _spawnedObjects.Count; i++)
		{
			if (_spawnedObjects[i] == null)
			{
				_spawnedObjects.RemoveAt(i);
				// Steps back so the element shifted into slot i is checked too: removing index 1
				// of [a, null, null] leaves the second null at index 1.
				i--;
			}
		}
	}
}
