/*
 * Moves a non-player actor across a 2D nav mesh in one of three AI modes: heading to a fixed
 * point, following a transform, or walking ahead of a transform along its route to a destination.
 * SetDestination, SetFollow and SetWalkAhead pick the mode, set the distance band and give the
 * navigator an initial path. Each frame Update retargets the navigator for the current mode, uses
 * the min/max band to decide whether to keep moving, steers with MoveInDirection and then runs the
 * base Update. Stop and StopFollow clear the path and the movement buffer.
 */
using UnityEngine;
using VelveZo.Navigation2D;

public class NonPlayerCharacter : Actor {

    /// <summary>
    /// In walk-ahead mode the character stops when its waypoint target is within this distance and
    /// only starts again when the target is farther than this.
    /// </summary>
    public const float WAYPOINT_DEAD_ZONE = 0.5f;

    public enum NavigationAIType { None, Follow, Destination, WalkAhead }

    /// <summary>
    /// None means idle; isAtDestination reports exactly this state.
    /// </summary>
    NavigationAIType _aiType;
    bool _isMoving;
    Vector3 _currentDestination = Vector3.zero;
    Transform _followObj;
    /// <summary>
    /// _minDist and _maxDist form a band: moving starts beyond _maxDist, stops inside _minDist, and
    /// the previous state is kept in between.
    /// </summary>
    float _minDist = 1;
    float _maxDist = 2;
    /// <summary>
    /// Time.time when destination mode first came within 5 units; 0 means the timer is not running.
    /// </summary>
    float _destTimeoutStart;
    /// <summary>
    /// Distance along the followed object's route to the destination at which the walk-ahead target
    /// is picked.
    /// </summary>
    float _aheadDistance = 12f;

    bool _useWaypoints = true;

    /// <summary>
    /// Replaced in Awake by a navigator bound to the agent's nav mesh.
    /// </summary>
    NavMesh2DNavigator _navigator = new NavMesh2DNavigator();

    public bool isMoving {
        // A cleared path reads as not moving even while the flag is still set.
        get { return _isMoving && _navigator.isPathSet; }
    }

    public bool isAtDestination {
        get { return _aiType == NavigationAIType.None; }
    }

    public override float curMaxSpeed
    {
        get
        {
            if (_navigator.isPathSet)
            {
                if (_aiType == NavigationAIType.Follow || _aiType == NavigationAIType.WalkAhead) {
                    // InverseLerp clamps, so for example with _maxDist 2 and a path distance of 6,
                    // pct = (6-2)/8 = 0.5 and speed = 3.25; at 2 or less it is 2 and at 10 or more
                    // it is 4.5.
                    float pct = Mathf.InverseLerp(_maxDist, _maxDist + 8f, _navigator.approxDistance);
                    return Mathf.Lerp(2f, 4.5f, pct);
                }
            }
            // Destination mode, or no path, uses the actor's stored max speed.
            return _curMaxSpeed;
        }
    }

    public override bool isTraverseReady
    {
        get
        {
            // Ready when the next path node lies on any surface type other than Normal.
            return _navigator.isPathSet && _navigator.GetNextNode() != null && _navigator.GetNextNode().surfaceType != NavMeshSurfaceType.Normal;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _navigator = new NavMesh2DNavigator(agentRef.navMesh);
    }

    /// <summary>
    /// Follow mode reads the followed transform live, so _followObj must be set while in that mode.
    /// </summary>
    public Vector3 GetDestination()
    {
        Vector3 dest = transform.position;

        switch (_aiType) {
            case NavigationAIType.None:
                dest = transform.position; break;
            case NavigationAIType.Destination:
            case NavigationAIType.WalkAhead:
                dest = _currentDestination;
                break;
            case NavigationAIType.Follow:
                dest = _followObj.position; break;
            default:
                dest = transform.position; break;
        }

        return dest;
    }

    protected override void Update()
    {
        // Used only by destination mode's final 0.15-unit check.
        float curDist = (agentRef.transform.position - GetDestination()).magnitude;

        switch (_aiType) 
        {
            // Unknown values fall through to the idle handling.
            default: 
            case NavigationAIType.None:
                _destTimeoutStart = 0f;
                break;
            case NavigationAIType.Destination:

                // Check for timeout - we are close to our destination but not close enough and we're on a timeout
                float justDist = (_currentDestination - transform.position).magnitude;
                // Within 5 units the timer starts; if the mode is still Destination more than 3
                // seconds later it gives up, e.g. entering the radius at t=10 stops the character
                // after t=13. A start time of 0 or later than now restarts the timer.
                if (justDist < 5f) {
                    if (_destTimeoutStart <= 0f || _destTimeoutStart > Time.time)
                    {
                        _destTimeoutStart = Time.time;
                    }
                    else if (Time.time - _destTimeoutStart > 3f)
                    {
                        _isMoving = false;
                        _aiType = NavigationAIType.None;
                        _destTimeoutStart = 0f;
                        Stop();
                    }
                }

                // Reaching _minDist ends the mode at once; this and the timeout check can both
                // fire in the same frame.
                if (justDist < _minDist)
                {
                    _isMoving = false;
                    _aiType = NavigationAIType.None;
                    _destTimeoutStart = 0f;
                    Stop();
                }

                // Only pauses movement and leaves the mode as Destination.
                if (curDist < .15f)
                {
                    _isMoving = false;
                }

                break;
            case NavigationAIType.Follow:
                Vector3 objPos;
                if (_useWaypoints)
                {
                    // With waypoints on, the waypoint nearest the followed object is the target,
                    // or the object itself if none is found.
                    Waypoint nextWaypoint = Waypoint.GetClosestWaypointTo(_followObj.position);
                    objPos = nextWaypoint != null ? nextWaypoint.transform.position : _followObj.position;
                } else {
                    objPos = _followObj.position;
                }

                // For a followed nav agent on a Climb surface the navigator target is left
                // unchanged this frame; otherwise, once within 1 unit, the target is set _maxDist
                // away from the object on the line back toward this character.
                if (_followObj.GetComponent<NavMesh2DAgent>() != null)
                {
                    float acceptableDistance = 1f;
                    if (_followObj.GetComponent<NavMesh2DAgent>().currentSurfaceTypeAllowed == NavMeshSurfaceType.Climb) {
                        acceptableDistance = 4;
                    } else if ((agentRef.transform.position - GetDestination()).magnitude <= acceptableDistance)
                    {
                        _isMoving = true;
                        // For example objPos at the origin, this character at (0,0,1) and _maxDist
                        // 4 give a target of (0,0,4).
                        _navigator.UpdateDestination(objPos + (transform.position - objPos).normalized * _maxDist);
                    }
                    else
                    {
                        _navigator.UpdateDestination(objPos);
                    }
                }
                else
                {
                    _navigator.UpdateDestination(objPos);
                }

                // Measured to the navigator's current target, not to the followed object.
                float distance = (_navigator.currentTarget - transform.position).magnitude;
                if (distance > _maxDist) {
                    _isMoving = true;
                }
                else if (distance < _minDist) {
                    _isMoving = false;
                }

                break;
            case NavigationAIType.WalkAhead:
                // A fresh navigator plans from the followed object to the destination each frame,
                // only to find the point _aheadDistance along that route.
                NavMesh2DNavigator followNav = new NavMesh2DNavigator(agentRef.navMesh);
                followNav.SetPathFromTo(agentRef.navMesh.SamplePosition(_followObj.position, NavMeshSurfaceType.Any, Vector3.zero, true), agentRef.navMesh.SamplePosition(_currentDestination, NavMeshSurfaceType.Any, Vector3.zero, true));
                Vector3 pointAhead = followNav.GetPointAtDistanceAlongPath(_aheadDistance);

                Debug.DrawLine(pointAhead, pointAhead + Vector3.up, Color.yellow);

                Vector3 objDestination;

                if (_useWaypoints)
                {
                    Waypoint nextWaypoint = Waypoint.GetClosestWaypointTo(pointAhead);
                    objDestination = nextWaypoint != null ? nextWaypoint.transform.position : pointAhead;
                } else {
                    objDestination = pointAhead;
                }

                if (_followObj.GetComponent<NavMesh2DAgent>() != null)
                {
                    _navigator.UpdateDestination(objDestination);
                }
                else
                {
                    _navigator.UpdateDestination(objDestination);
                }

                float distAhead = (pointAhead - transform.position).magnitude;
                float distNext = (objDestination - transform.position).magnitude;
                // With _maxDist 2, a point ahead 5 units away and a waypoint 3 units away start
                // movement; a waypoint 0.4 units away stops it.
                if (distAhead > _maxDist && distNext > WAYPOINT_DEAD_ZONE)
                {
                    _isMoving = true;
                }
                else if (distAhead < _minDist || distNext < WAYPOINT_DEAD_ZONE)
                {
                    _isMoving = false;
                }
                break;
        }

        // Steering happens only with a path and the moving flag; otherwise this frame adds no
        // movement here.
        if (_navigator.isPathSet && _isMoving)
        {
            _navigator.UpdatePathHead(agentRef.currentPosData);
            
            if (_navigator.GetNextNode() != null)
            {
                // On reaching a node within 0.05 units, the navigator advances and the agent is
                // placed 0.01 units from that node toward the next position before steering along
                // the new direction.
                if ((_navigator.GetNextNode().position - transform.position).magnitude < .05f)
                {
                    Vector3 originalPos = _navigator.GetNextNode().position;
                    _navigator.AdvanceNode();

                    agentRef.Place(originalPos + (_navigator.GetNextPosition() - originalPos).normalized * .01f, NavMeshSurfaceType.Any);
                    MoveInDirection(_navigator.GetCurrentDirection());
                }
                else
                {
                    MoveInDirection(_navigator.GetCurrentDirection());
                }

            } else {
                // With no nodes left the character heads straight for the target and clears the
                // path once within 0.35 units.
                Vector3 dir = _navigator.GetTargetPos().position - agentRef.currentPos;
                if (dir.magnitude >= .35f)
                {
                    MoveInDirection(dir.normalized);
                }
                else
                {
                    Stop();
                }
            }
        }

        // The actor's own update runs after the AI has chosen a direction.
        base.Update();
    }

    /// <summary>
    /// Runs only the actor's update, skipping this class's AI logic.
    /// </summary>
    protected void UpdateMovement() {
        base.Update();
    }
        
    /// <summary>
    /// Drops any follow target, turns waypoints off, resets the band to 1/2 and plans a fresh path;
    /// unless dontpersist is set the character is also registered with CharacterPersistance.
    /// </summary>
    public void SetDestination(Vector3 pos, bool dontpersist = false)
    {
        _followObj = null;
        _isMoving = true;
        _useWaypoints = false;
        _aiType = NavigationAIType.Destination;
        _currentDestination = pos;
        _minDist = 1;
        _maxDist = 2;

        _navigator.ClearPath();
        ClearMovementBuffer();
        _navigator.SetPathFromTo(agentRef.currentPosData, agentRef.navMesh.SamplePosition(pos));
        if (!dontpersist)
            CharacterPersistance.main.SetPersistance(this);
    }

    public void SetFollow(Transform obj, float close = 2, float far = 4)
    {
        _isMoving = true;
        _followObj = obj;
        _minDist = close;
		// Keeps the band from being inverted; close 5 with far 3 gives 5 for both.
		_maxDist = Mathf.Max(close, far);
        _aiType = NavigationAIType.Follow;
        // The initial path aims at the followed object; Update retargets it from the next frame
        // on.
        _navigator.SetPathFromTo(agentRef.currentPosData, agentRef.navMesh.SamplePosition(obj.position));
    }

    public void SetWalkAhead(Transform obj, Vector3 destination, float close = 1f, float far = 2f, float aheadDist = 10f)
    {
        _isMoving = true;
        _followObj = obj;
        _minDist = close;
        _maxDist = Mathf.Max(close, far);
        _aheadDistance = aheadDist;
        _currentDestination = destination;
        _aiType = NavigationAIType.WalkAhead;
        // The initial path aims at the followed object, not the destination; Update replaces it
        // with the walk-ahead target.
        _navigator.SetPathFromTo(agentRef.currentPosData, agentRef.navMesh.SamplePosition(obj.position));
    }

    /// <summary>
    /// SetDestination resets this to false, so call it afterwards to change that.
    /// </summary>
    public void SetUseWaypoints(bool use) {
        _useWaypoints = use;
    }

    public void StopFollow()
    {
        // Leaves destination mode active against the last stored point; with the path cleared
        // nothing moves, but the arrival and timeout checks can still switch the mode to None.
        _aiType = NavigationAIType.Destination;
        _followObj = null;
        _navigator.ClearPath();
        ClearMovementBuffer();
    }

    /// <summary>
    /// Does not change the AI mode or the moving flag.
    /// </summary>
    public void Stop()
    {
        _navigator.ClearPath();
        ClearMovementBuffer();
    }

    void OnDrawGizmos()
    {
        _navigator.DrawGizmos();
    }

}
