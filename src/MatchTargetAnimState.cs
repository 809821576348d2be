/*
 * Moves an agent through a scripted animation on the 2D navigation mesh, using
 * Animator.MatchTarget to bring a body part onto a target that other code supplies through the
 * setters; DriveAnimationOnNavMesh sets them before triggering the animation. On entry the timing
 * fields are copied, replaced by an altTimings entry whose character resolves to this animator's
 * Actor, and the agent is restricted to viableSurface with its shadow off. Each update before
 * _clipLength pins the agent to the target, runs MatchTarget inside the window, and after
 * _tweenStart eases the transform onto the agent's resolved position and the target rotation.
 * Targets are changed only by the setters, so they persist between entries.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo.Navigation2D;

public class MatchTargetAnimState : StateMachineBehaviour
{
    // Nested Classes /////////////////////////////////////////////////////////

    [System.Serializable]
    public class MatchTiming
    {
        /// <summary>
        /// Resolved through CharacterDatabase to a runtime actor and compared with the animator's
        /// Actor.
        /// </summary>
        [CharacterReference]
        public string characterID;
        [Range (0f, 1f)]
        public float matchSet = 0f;
        [Range(0f, 1f)]
        public float matchStart;
        [Range(0f, 1f)]
        public float matchEnd;
        [Range(0f, 1f)]
        public float tweenStart = 1f;
        [Range(0f, 1f)]
        public float clipLength = 1f;
    }

    // Public Variables ///////////////////////////////////////////////////////    
    [Range(0f, 1f)]
    public float matchSet = 0f;
    [Range(0f, 1f)]
    public float matchStart;
    [Range(0f, 1f)]
    public float matchEnd;
    /// <summary>
    /// Per-entry timing copies, so overrides never change the serialized defaults.
    /// </summary>
    private float _matchSet;
    private float _matchStart;
    private float _matchEnd;
    [Range(0f, 1f)]
    public float tweenStart = 1f;
    [Range(0f, 1f)]
    public float clipLength = 1f;
    private float _tweenStart = 1f;
    private float _clipLength = 1f;
    [Range(0f, 1f)]
    public float rotationMatchWeight;
    /// <summary>
    /// Per-axis position weights for the MatchTargetWeightMask.
    /// </summary>
    public Vector3 positionMatchWeight = Vector3.one;
    public Vector3 projectionDir = Vector3.down;
    public NavMeshSurfaceType viableSurface = NavMeshSurfaceType.Any;
    /// <summary>
    /// Surface used to resolve the agent's position during the tween phase.
    /// </summary>
    public NavMeshSurfaceType targetSurface;
    public AvatarTarget avatarTarget;
    public bool allowAnySurfaceDuringMatch = false;
    public List<MatchTiming> altTimings = new List<MatchTiming>();

    // Private variables
    private Vector3 _targetPos = Vector3.zero;
    private Quaternion _targetRot = Quaternion.identity;
    private NavMesh2DAgent _agentRef;
    /// <summary>
    /// Counts updates outside transitions; pinning starts from the second one.
    /// </summary>
    private int _count;

    // Functions //////////////////////////////////////////////////////////////

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _matchSet = matchSet;
        _matchStart = matchStart;
        _matchEnd = matchEnd;
	    _tweenStart = tweenStart;
	    _clipLength = clipLength;
        
        foreach (MatchTiming matchTiming in altTimings)
        {
            // A timing entry whose scene actor is the animator's Actor overrides defaults; the last
            // match wins.
            Actor actor = CharacterDatabase.main.GetEntry(matchTiming.characterID).runtimeActor;
            if (actor != null)
            {
                if (actor == animator.GetComponent<Actor>() &&
                    actor != null)
                {
                    _matchSet = matchTiming.matchSet;
                    _matchStart = matchTiming.matchStart;
                    _matchEnd = matchTiming.matchEnd;
                    _tweenStart = matchTiming.tweenStart;
                    _clipLength = matchTiming.clipLength;
                }
            }
        }
    
        // Timing is copied even without an agent, but OnStateUpdate then does nothing.
        _agentRef = animator.GetComponent<NavMesh2DAgent>();
        if (_agentRef == null)
            return;

        _agentRef.currentSurfaceTypeAllowed = viableSurface;
        _agentRef.SetProjectionDir(projectionDir);
        _count = 0;
        if (_agentRef.GetComponent<CastShadow>() != null)
            _agentRef.GetComponent<CastShadow>().Enable(false);

        base.OnStateEnter(animator, stateInfo, layerIndex);
    }
    
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_agentRef == null)
            return;
        // normalizedTime is not wrapped, so past the first loop it exceeds _clipLength (at most 1)
        // and the update does nothing.
        float normTime = stateInfo.normalizedTime;
        // Only apply window after
        if (normTime < _clipLength)
        {
            if (!animator.IsInTransition(0))
            {
                _count++;
                // The first update outside a transition is not pinned; later ones snap the agent
                // to the target.
                if (_count > 1)
                _agentRef.SetPositionFromCurrent(_targetPos, viableSurface, true, false);
                }

            // MatchTarget runs between _matchSet and _matchEnd, starting once _matchStart is
            // reached; isMatchingTarget stops it from restarting.
            if (normTime <= _matchEnd && normTime >= _matchSet)
            {
                // Window
                if (!animator.IsInTransition(layerIndex) && !animator.isMatchingTarget && normTime >= _matchStart)
                {
                    animator.MatchTarget(_targetPos, _targetRot, avatarTarget, new MatchTargetWeightMask(positionMatchWeight, rotationMatchWeight), _matchStart, _matchEnd);
                }
            }
            else if (normTime >= _tweenStart)
            {
                if (!animator.IsInTransition(0))
                {
                    // Resolves the agent onto targetSurface from the transform, then moves the
                    // transform toward it at 2 units/s and turns it at rate 7.
                    _agentRef.SetPositionFromCurrent(animator.transform.position, targetSurface, true, false);
                    Debug.DrawLine(_agentRef.currentPos, _agentRef.currentPos + Vector3.up, Color.red);
                    animator.transform.position = Vector3.MoveTowards(animator.transform.position, _agentRef.currentPos, Time.deltaTime * 2f);
                    animator.transform.rotation = Quaternion.Slerp(animator.transform.rotation, _targetRot, Time.deltaTime * 7f);
                }
            }
        }
    base.OnStateMove(animator, stateInfo, layerIndex);
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Resets the counter so the next entry skips its first pin again.
        _count = 0;
        base.OnStateExit(animator, stateInfo, layerIndex);
    }

    /// <summary>
    /// Called by DriveAnimationOnNavMesh on every MatchTargetAnimState of the animator.
    /// </summary>
    public void SetTargetPosRot(Vector3 pos, Quaternion rot)
    {
        _targetPos = pos;
        _targetRot = rot;
    }

    public void SetTargetPos(Vector3 pos)
    {
        _targetPos = pos;
    }

    public void SetTargetRot(Quaternion rot)
    {
        _targetRot = rot;
    }
}
