/*
 * Keeps a static registry of every Waypoint, added in Awake and removed in OnDestroy, and finds
 * the one nearest to a position.
 */
using UnityEngine;
using System.Collections.Generic;

public class Waypoint : MonoBehaviour
{
    /// <summary>
    /// Static, so it spans scenes; an entry leaves only when its object is destroyed.
    /// </summary>
    private static List<Waypoint> _allWaypoints = new List<Waypoint>();

    private VelveZo.Navigation2D.NavMeshPositionData _navPosition;

    public static bool sceneHasWaypoints
    {
        get
        {
            return _allWaypoints.Count > 0;
        }
    }

    public static Waypoint GetClosestWaypointTo(Vector3 pos)
    {
        // Waypoints 999999 units or farther away are never chosen, and with none registered the
        // result is null. Example: waypoints at distances 3 and 5 give the one at 3, and a tie
        // keeps the first one found.
        float distance = 999999f;
        Waypoint waypoint = null;
        foreach (var wp in _allWaypoints)
        {
            float dist = (pos - wp.transform.position).magnitude;
            if (dist < distance)
            {
                distance = dist;
                waypoint = wp;
            }
        }
        return waypoint;
    }

    void Awake()
    {
        _allWaypoints.Add(this);
    }

    void OnDestroy()
    {
        _allWaypoints.Remove(this);
    }
}
