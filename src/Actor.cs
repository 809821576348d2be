using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Requires the navigation agent because Awake caches it unchecked and LateUpdate and
/// MoveInDirection use it every frame.
/// </summary>
[RequireComponent(typeof(VelveZo.Navigation2D.NavMesh2DAgent))]
public class Actor : MonoBehaviour
{
    // If we are looking at something further away than this distance from our head's origin, ignore
    const float LOOK_AT_DIST_LIMIT = 10f;
    
    // Don't bother changing the look pos if the horizontal distance to the target pos is less than X
    const float LOOK_AT_DIST_LOWLIMIT = 1f;

    // Dot not do IK-look on anything higher or lower than this distance (Y axis), on the target
    const float LOOK_AT_YDIST_LIMIT = 2f;

    public delegate void Vector3Delegate(Vector3 vector);

    public event Vector3Delegate onMove;
    public event Vector3Delegate onFaceDirection;
    public event MessageDelegate onClearMovementBuffer;

    VelveZo.Navigation2D.NavMesh2DAgent _agentRef;
    public VelveZo.Navigation2D.NavMesh2DAgent agentRef { get { return _agentRef; } }
    VelveZo.NightScript.Script _runningScript;

    public string actorName = string.Empty;
    public float _idleAnimTime = 6;

    public virtual bool isPlayer { get { return false; } }
    public virtual bool isControllable { get { return false; } }
    public virtual bool isTraverseReady { get { return true; } }

    // Max speed
    public float initMaxSpeed = 2;
    protected float _curMaxSpeed = 2;
    public virtual float curMaxSpeed { get { return _curMaxSpeed; } }

    // Looking at stuff
    Vector3 _currentLookAt = Vector3.zero;
    Transform _targetLookAt;
    float _lookAtInfluence = 0;
    protected float _lastTimeLooked = 0f;
    protected bool _lookAtCurrentSpeaker = true;
    float _lookAtCap = 1f;
    public bool lookAtCurrentSpeaker { get { return _lookAtCurrentSpeaker; } set { _lookAtCurrentSpeaker = value; } }
    protected Animator _anim;
    bool _allowLookAnyDir;
    public bool allowLookAnyDir { get { return _allowLookAnyDir; } set { _allowLookAnyDir = value; } }
    float _timeSpeakerStopped;
    Transform _head;

    /// <summary>
    /// Registry keyed by actorName; only one actor per name is reachable, and the most recently
    /// awakened one wins.
    /// </summary>
    static Dictionary<string, Actor> _allActors = new Dictionary<string, Actor>();

    protected virtual void Awake()
    {
        _agentRef = GetComponent<VelveZo.Navigation2D.NavMesh2DAgent>();
        _anim = GetComponent<Animator>();
        if (_anim == null)
            _anim = GetComponentInChildren<Animator>();

        // A duplicate name overwrites the earlier entry instead of throwing, so the earlier actor
        // drops out of lookups.
        if (!_allActors.ContainsKey(actorName))
            _allActors.Add(actorName, this);
        else
            _allActors[actorName] = this;
    }

    /// <summary>
    /// Idle gaze runs at least one second after the last LookAt or LookAway, so a script's explicit
    /// look is not overridden at once.
    /// </summary>
    protected virtual void Update()
    {
        // If no longer talking, look away eventually
        if (_lookAtCurrentSpeaker && (Time.time - _lastTimeLooked) > 1)
        {
            if (Speaker.latestSpeaker != null && Speaker.latestSpeaker.isPlaying && Speaker.latestSpeaker.GetComponent<Animator>() != null)
            {
                // If someone other than this actor is speaking, occasionally look at them
                if (Speaker.latestSpeaker != GetComponent<Speaker>() && UnityEngine.Random.value >= 0.95f)
                    LookAt(Speaker.latestSpeaker.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head));
                // Keeps pushing the stop time forward while speech continues, so the look-away
                // delay counts from when speaking ends.
                _timeSpeakerStopped = Time.time;
            }

            else if (Speaker.latestSpeaker == null || !Speaker.latestSpeaker.isPlaying)
            {
                // Look away after a second or two randomly
                if (Time.time - _timeSpeakerStopped >= 1 && UnityEngine.Random.value >= 0.99f)
                    LookAway();
            }
        }
    }

    void OnDestroy()
    {
        // Removes by name only while this actor is the one registered, so a later actor under the
        // same name stays reachable.
        if (_allActors.TryGetValue(actorName, out Actor registered) && (object)registered == this)
            _allActors.Remove(actorName);
    }

    protected virtual void LateUpdate()
    {
        // Runs after movement so the agent's scale reflects this frame's final position.
        agentRef.UpdateScale();
    }

    // Lazy way of fixing the character from BLINKING when it sees someone really far away
    bool ShouldLookAt(Transform head, Vector3 pos)
    {
        if (_allowLookAnyDir)
            return true;

        Vector3 diff = pos - head.position;
        float distance = diff.magnitude;

        // A target 10 or more units away, or more than 2 units above or below the head, is
        // rejected unless any direction is allowed.
        return distance < LOOK_AT_DIST_LIMIT && Mathf.Abs(diff.y) <= LOOK_AT_YDIST_LIMIT;
    }

    // Lazy way of fixing the character from changing its look position when getting too close to the target
    bool ShouldUpdateLookPos(Transform head, Vector3 pos)
    {
        Vector3 diff = pos - head.position;
        float distance = diff.magnitude;

        // Below one unit the look position stops updating, so an approaching target does not swing
        // the head sharply.
        return distance >= LOOK_AT_DIST_LOWLIMIT;
    }

    Vector3 LookAtLerp(Transform head, Vector3 currentLookPos, Vector3 targetPos, float delta)
    {
        Vector3 output = Vector3.Lerp(currentLookPos, targetPos, delta);

        // Don't do anything extra that messes with the vertical axis, causing look pos to overshoot and look in the air
        return output;
    }

    // IK look
    protected virtual void OnAnimatorIK(int layerIndex)
    {
        if (_anim == null)
            return;

        // The head bone is cached on first IK pass; an Animator with no head bone skips IK every
        // frame.
        if (_head == null)
            _head = _anim.GetBoneTransform(HumanBodyBones.Head);
        if (_head == null)
            return;

        float distToLookPos = (_currentLookAt - _head.position).magnitude;

        if (_targetLookAt != null && ShouldLookAt(_head, _targetLookAt.position))
        {
            float distToTarget = (_targetLookAt.position - _head.position).magnitude;

            // Weight target is the smallest of the cap, 0.2 and a distance ramp; at 1.5 units the
            // ramp gives 0.25, so the weight heads to 0.2 at 0.2 per second.
            _lookAtInfluence = Mathf.MoveTowards(_lookAtInfluence, Mathf.Min(_lookAtCap, 0.2f, Mathf.Clamp01(distToTarget / 3f - 0.25f)), Time.deltaTime * .2f);
        }
        else
        {
            _lookAtInfluence = Mathf.MoveTowards(_lookAtInfluence, 0, Time.deltaTime * .25f);

            // With no valid target, weight fades at 0.25 per second while the look point drifts to
            // 3 units ahead of the face.
            _currentLookAt = LookAtLerp(_head, _currentLookAt, _head.position + transform.forward.normalized * 3f, Time.deltaTime * Mathf.Clamp(distToLookPos / 4f, .1f, 1f));
        }

        // A target within the look limits and past the one-unit floor also gets its look
        // position moved toward it here.
        if (_targetLookAt != null && ShouldLookAt(_head, _targetLookAt.position) && ShouldUpdateLookPos(_head, _targetLookAt.position))
        {
            float distToTarget = (_targetLookAt.position - _head.position).magnitude;

            _lookAtInfluence = Mathf.MoveTowards(_lookAtInfluence, Mathf.Min(_lookAtCap, 0.2f, Mathf.Clamp01(distToTarget / 3f - 0.25f)), Time.deltaTime * .2f);

            // Lerp speed scales with distance to the current look point: 2 units gives factor 0.5,
            // clamped to 0.1 to 1 per second.
            _currentLookAt = LookAtLerp(_head, _currentLookAt, _targetLookAt.position, Time.deltaTime * Mathf.Clamp(distToLookPos / 4f, .1f, 1f));
        }

        _anim.SetLookAtPosition(_currentLookAt);
        _anim.SetLookAtWeight(_lookAtInfluence);
    }

    public static Actor GetActorWithName( string actor )
    {
        if (_allActors.ContainsKey(actor))
            return _allActors[actor];
        return null;
    }

    public void FaceDirection( Vector3 direction )
    {
        if( onFaceDirection != null )
            onFaceDirection( direction );
        else
            this.transform.forward = direction;
    }

    /// <summary>
    /// A subscriber to onMove performs the actual movement; with none the input is dropped.
    /// </summary>
    public void MoveInDirection( Vector3 direction )
    {
        // Make sure we don't get any direction input greater than magnitude == 1
        if( direction.sqrMagnitude > 1)
            direction = direction.normalized;

        // Handle reversal input
        Vector3 modifiedDir = direction;
        // Two interpolation points mean the agent is on a constrained segment, so input is
        // projected onto its axis.
        if (_agentRef.currentInterp.Count == 2)
        {
            Vector3 movingForward = (_agentRef.currentInterp[1].position - _agentRef.currentInterp[0].position).normalized * direction.magnitude;
            
            // Input indicates reversal
            if( Vector3.Dot( modifiedDir.normalized, movingForward.normalized ) < 0 )
                movingForward = -movingForward;

            // Check if the player already wants to move forward or not
            if (Vector3.Dot( movingForward.normalized, direction.normalized ) > 0.25f)
                modifiedDir = movingForward;
            else
                modifiedDir = Vector3.zero;
        }

        if( onMove != null )
            onMove( modifiedDir );
    }

    public void ClearMovementBuffer()
    {
        if( onClearMovementBuffer != null )
            onClearMovementBuffer();
    }

    public void SetMatchPosition(Transform targetTransform)
    {
        MatchTargetAnimState[] stateMachineBehaviours = _anim.GetBehaviours<MatchTargetAnimState>();
        foreach (MatchTargetAnimState state in stateMachineBehaviours)
        {
            state.SetTargetPosRot(targetTransform.position, targetTransform.rotation);
        }
    }

    public virtual void SetMaxSpeed(float speed)
    {
        _curMaxSpeed = speed;
    }

    public void LookAt(Transform locator)
    {
        if (locator == null)
        {
            Debug.LogError("Locator passed to LookAt on '" + this.gameObject.name + "' is null!");
            return;
        }

        _targetLookAt = locator;
        _lastTimeLooked = Time.time;

        // Force pop to look pos if we were mid-transition before
        if (_lookAtInfluence <= 0)
            _currentLookAt = locator.position;
    }

    public void LookAway()
    {
        _lastTimeLooked = Time.time;

        // Return to normal
        _targetLookAt = null;
    }

    public void SetLookAtCap(float cap)
    {
        // Stops any running cap blend so it does not overwrite the value set here.
        if(_lookAtRoutine != null)
            StopCoroutine(_lookAtRoutine);

        _lookAtCap = cap;
    }

    Coroutine _lookAtRoutine;
    public void LerpLookAtCap(float cap)
    {
        if (_lookAtRoutine != null)
            StopCoroutine(_lookAtRoutine);

        _lookAtRoutine = StartCoroutine(_LerpLookAtCap(cap));
    }

    IEnumerator _LerpLookAtCap(float cap)
    {
        // Exact float comparison; Lerp only approaches the target, so the loop may run until float
        // rounding reaches it.
        while (_lookAtCap != cap)
        {
            _lookAtCap = Mathf.Lerp(_lookAtCap, cap, Time.deltaTime * 5);
            yield return null;
        }
    }
}
