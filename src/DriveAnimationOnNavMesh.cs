/*
 * Drives an actor's locomotion animation across a 2D navigation mesh for as long as this state
 * plays. OnStateEnter subscribes to the actor's move, face-direction and buffer-clear events and
 * to the agent's surface-change event. Those handlers only store the latest input direction, which
 * OnStateMove consumes each frame: it eases a velocity toward the input, limits it to what the
 * mesh allows, rotates the transform, writes animator parameters and moves the agent by root
 * motion. It also probes points around the actor for neighbouring surfaces and sends a passing
 * probe through OnSurfaceTypeTransition, which sets animator parameters and MatchTargetAnimState
 * targets for climbing, jumping or returning to normal ground. Once a turn or transition is
 * triggered, _used halts the movement body until the state is entered again.
 */
using UnityEngine;
using VelveZo.Navigation2D;
using System.Collections.Generic;

public class DriveAnimationOnNavMesh : StateMachineBehaviour
{
    // Nested Classes /////////////////////////////////////////////////////////

    [System.Serializable]
    public class Nav2DProbe
    {
        /// <summary>
        /// Face surface type that the probed position must evaluate to before this probe can start
        /// a transition.
        /// </summary>
        public NavMeshSurfaceType surfaceType;
        /// <summary>
        /// When set, and only for controllable actors, the input direction must line up with the
        /// shared edge or node, as checked in OnStateMove.
        /// </summary>
        public bool requireForward = false;
        /// <summary>
        /// When set and the actor is not controllable, aiOffset is used in place of offset.
        /// </summary>
        public bool useAIOffset = false;
        /// <summary>
        /// Local-space point, turned into a world position with the actor's TransformPoint before
        /// sampling.
        /// </summary>
        public Vector3 offset = Vector3.zero;
        /// <summary>
        /// When set, a controllable actor must also report isTraverseReady for the transition to
        /// pass.
        /// </summary>
        public bool requireButtonPress = true;
        public Vector3 aiOffset = Vector3.zero;
    }

    // Public variables
    public List<Nav2DProbe> probes = new List<Nav2DProbe>();
    /// <summary>
    /// Surface the agent is restricted to on entry; crawl also uses it to decide when normal
    /// animation parameters may be written again.
    /// </summary>
    public NavMeshSurfaceType viableSurface;
    /// <summary>
    /// Passed to CastShadow.Enable on entry when the animator has that component.
    /// </summary>
    public bool enableShadow = true;
    /// <summary>
    /// True: speed follows the input along _currentDirection and the transform is rotated here.
    /// False: velocity slerps straight toward the input and rotation is left alone.
    /// </summary>
    public bool controlRotation = true;
    /// <summary>
    /// Crawl makes the facing follow the input even on climb surfaces, disables the turn-around,
    /// and forces InputSpeed to 4 while off viableSurface.
    /// </summary>
    public bool crawl = false;
    /// <summary>
    /// Stagger mode snaps the input to a grid, samples it only near loop boundaries, and keeps it
    /// between frames instead of clearing it.
    /// </summary>
    public bool staggerInput = false;

    // Private variables
    private Actor _actorRef;
    private Animator _animator;
    /// <summary>
    /// Fraction of the current animation loop, written in OnStateMove and read by OnMove to time
    /// stagger input.
    /// </summary>
    private float _normTime;
    /// <summary>
    /// Agent position after the previous root-motion step; its difference from the new position
    /// drives the Incline parameter.
    /// </summary>
    private Vector3 _lastAdjustedPos = Vector3.zero;
    /// <summary>
    /// Most recent input from the actor's events; cleared at the end of each OnStateMove unless
    /// staggerInput is set.
    /// </summary>
    private Vector3 _curInputDirection = Vector3.zero;
    /// <summary>
    /// Unit facing that gives the velocity its direction when controlRotation is set.
    /// </summary>
    private Vector3 _currentDirection = Vector3.right;
    private Vector3 _currentVelocity = Vector3.zero;
    /// <summary>
    /// Velocity stored when TurnAround fires (and every frame in stagger mode); it seeds
    /// _currentVelocity on the next entry.
    /// </summary>
    private Vector3 _savedVelocity = Vector3.zero;
    /// <summary>
    /// Surface used for movement sampling; starts as viableSurface and is changed by surface
    /// transitions.
    /// </summary>
    private NavMeshSurfaceType _currentValidSurface;
    /// <summary>
    /// Set once a turn-around or animation transition has been triggered; while true, OnStateMove
    /// skips all movement work.
    /// </summary>
    private bool _used = false;
    /// <summary>
    /// Starts at 1, above any wrapped normalized time, so the first stagger input is always
    /// accepted.
    /// </summary>
    private float _lastNormTime = 1f;

    // Functions //////////////////////////////////////////////////////////////

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _animator = animator;
        _actorRef = animator.GetComponent<Actor>();
        // With no Actor nothing is subscribed, and every other callback returns early on a null
        // _actorRef.
        if (_actorRef == null)
            return;
        _lastAdjustedPos = _actorRef.transform.position;
        _used = false;

        // Carries the speed saved by a TurnAround into the new state, then clears it so it is used
        // once.
        _currentVelocity = _savedVelocity;
        _savedVelocity = Vector3.zero;
        _currentDirection = animator.transform.forward.normalized;
        
        // Stagger mode starts each entry from rest, dropping any restored velocity along with the
        // animator parameters.
        if (staggerInput)
        {
            _animator.SetFloat("InputSpeed", 0);
            _animator.SetFloat("xDirection", 0);
            _animator.SetFloat("yDirection", 0);
            _animator.SetFloat("zDirection", 0);
            _currentVelocity = Vector3.zero;
            _savedVelocity = Vector3.zero;
        }

        _currentValidSurface = viableSurface;
        // Restricts the agent to the chosen surface until a surface transition changes it.
        _actorRef.agentRef.currentSurfaceTypeAllowed = _currentValidSurface;

        // These four subscriptions are removed in OnStateExit; each entry would otherwise add
        // another copy of each handler.
        _actorRef.onMove += OnMove;
        _actorRef.onFaceDirection += OnFaceDirection;
        _actorRef.onClearMovementBuffer += OnClearMovementBuffer;
        _actorRef.agentRef.onSurfaceTypeChange += OnSurfaceTypeTransition;

        if (_animator.GetComponent<CastShadow>() != null)
            _animator.GetComponent<CastShadow>().Enable(enableShadow);
    }

    private void OnMove(Vector3 dir)
    {
        if (_actorRef == null)
            return;
 	    // Without staggering, each move event simply replaces the stored input.
 	    if (!staggerInput)
            _curInputDirection = dir;
        else
        {
            // New stagger input is taken only when the loop has wrapped (e.g. previous 0.9, now
            // 0.05) or the loop is at least 95% done.
            if (_lastNormTime > _normTime || _normTime >= 0.95f)
            {
                // Scaling by 1.5 before rounding snaps each axis to -1, 0 or 1; for example 0.4
                // gives 0.6, which rounds to 1, while 0.3 gives 0.45, which rounds to 0. The z
                // component is left as it was.
                _curInputDirection.x = Mathf.Clamp(Mathf.Round(dir.x * 1.5f), -1, 1);
                _curInputDirection.y = Mathf.Clamp(Mathf.Round(dir.y * 1.5f), -1, 1);
                // A diagonal such as (1, 1) is cut back to length 1, so diagonals are not faster.
                _curInputDirection = Vector3.ClampMagnitude(_curInputDirection, 1f);
            }
            _lastNormTime = _normTime;
        } 
    }

    /// <summary>
    /// Facing requests overwrite the same input as movement, so they also drive velocity this
    /// frame.
    /// </summary>
    private void OnFaceDirection(Vector3 dir)
    {
        _curInputDirection = dir;
    }

    private void OnClearMovementBuffer()
    {
        // Zero input lets velocity decay and stops facing updates.
        _curInputDirection = Vector3.zero;
    }

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateMove(animator, stateInfo, layerIndex);
        if (_actorRef == null)
            return;

        // The whole movement step is skipped after a turn or transition has been triggered, or
        // while the agent is disabled.
        if (!_used && _actorRef.agentRef.enabled)
        {
            // normalizedTime keeps growing on looping clips; taking the remainder leaves only the
            // position within the current loop.
            _normTime = stateInfo.normalizedTime % 1f;
            // Stagger mode reaches its target speed three times faster.
            float actorMoveAccelMod = staggerInput ? 15f : 5f;
            // Kept so the mesh-limit blend below starts from last frame's velocity.
            Vector3 originalVelocity = _currentVelocity;

            if (controlRotation)
            {
                // Only the speed is eased; the direction comes from _currentDirection. Slowing
                // uses the rate divided by 1.25 (5 becomes 4), so the actor speeds up faster than
                // it slows down.
                if (_curInputDirection.magnitude * _actorRef.curMaxSpeed > _currentVelocity.magnitude)
                    _currentVelocity = _currentDirection * Mathf.Lerp(_currentVelocity.magnitude,
                    _curInputDirection.magnitude * _actorRef.curMaxSpeed, Time.deltaTime * actorMoveAccelMod);
                else
                    _currentVelocity = _currentDirection * Mathf.Lerp(_currentVelocity.magnitude,
                    _curInputDirection.magnitude * _actorRef.curMaxSpeed, Time.deltaTime * actorMoveAccelMod / 1.25f);
            }
            else
                _currentVelocity = Vector3.Slerp(_currentVelocity, _curInputDirection * _actorRef.curMaxSpeed, Time.deltaTime * actorMoveAccelMod);

            // Distance this frame's velocity would cover, tested against the mesh before any
            // position is moved.
            Vector3 testMove = _currentVelocity * Time.deltaTime;

            // Ensures that the movement can even occur on the mesh
            NavMeshPositionData testPositionData = _actorRef.agentRef.navMesh.SampleMovementFromPosition(
                _actorRef.agentRef.currentPosData, testMove, _currentValidSurface, Vector3.zero, true, true);
 
            // Update movement to be viable
            Vector3 nextTestMove = testPositionData.position -_actorRef.agentRef.currentPos;
			// Caps speed at twice what would reach the sampled position; for example, if the mesh
			// allows 0.02 units in a 0.02 s frame, the cap is 2 units/s.
			Vector3 nextVelocity = Vector3.ClampMagnitude(_currentVelocity, nextTestMove.magnitude * 2 / Time.deltaTime);

            // Blends only when the cap cut speed by more than 0.01, so tiny clamps do not jitter.
            if (nextVelocity.magnitude < _currentVelocity.magnitude - 0.01f)
                _currentVelocity = Vector3.Slerp(originalVelocity, nextVelocity, Time.deltaTime * 10f);
            
            // Get normalized Velocity
            Vector3 normalizedAgentVelocity = _currentVelocity / _actorRef.curMaxSpeed;

            // Update direction
            if (_curInputDirection.magnitude > 0.1f)
            {
                // Crawl and the default case both face along the input; only non-crawl climbing
                // uses world forward.
                if (crawl)  // Updates based on input direction on crawl ledge
                    _currentDirection = _curInputDirection.normalized;
                else if (_currentValidSurface == NavMeshSurfaceType.Climb) // Updates forward for climbing
                    _currentDirection = Vector3.forward;
                else // Default Case
                    _currentDirection = _curInputDirection.normalized;

                // Apply direction
                if (controlRotation)
                {
                    // LookRotation needs a horizontal component, so near-vertical directions leave
                    // the rotation unchanged.
                    if (_currentDirection.xz3().magnitude > 0.1f)
                        animator.transform.rotation = Quaternion.Slerp(animator.transform.rotation,
                            Quaternion.LookRotation(_currentDirection.xz3()), Time.deltaTime * 4f);
                }
            }
            else if (controlRotation)
            {
                // If in climb/ledge but not receiving inputs, flips around and performs transition
                if (_currentValidSurface != NavMeshSurfaceType.Climb && _currentValidSurface != NavMeshSurfaceType.RootAnimation &&
                    _actorRef.agentRef.currentInterp.Count == 2 && _currentVelocity.magnitude < 0.5f)
                    animator.transform.rotation = Quaternion.Slerp(animator.transform.rotation,
                        Quaternion.LookRotation(_currentDirection.xz3() - Vector3.forward * 0.75f), Time.deltaTime * 6f);
                else if (_currentDirection.xz3().sqrMagnitude > Mathf.Epsilon)
                    animator.transform.rotation = Quaternion.Slerp(animator.transform.rotation,
                        Quaternion.LookRotation(_currentDirection.xz3()), Time.deltaTime * 10f);
            }
            
            // Apply velocity/direction to animator
            if (_animator != null)
            {
                // don't force animation until not crawling (or if crawling, viable surface)
                if (!crawl || _currentValidSurface == viableSurface)
                {
                    // Speed is absolute, while the direction parameters are velocity divided by
                    // curMaxSpeed.
                    _animator.SetFloat("InputSpeed", _currentVelocity.magnitude);
                    _animator.SetFloat("xDirection", normalizedAgentVelocity.x);
                    _animator.SetFloat("yDirection", normalizedAgentVelocity.y);
                    _animator.SetFloat("zDirection", normalizedAgentVelocity.z);
                }
                // otherwise force crawl animation
                else
                {
                    // A crawling actor off viableSurface gets a fixed speed so the crawl animation
                    // keeps playing.
                    _animator.SetFloat("InputSpeed", 4f);
                }
            }

            // Foot Incline
            NavMesh2DConstruct currentConstruct = _actorRef.agentRef.navMesh.GetConstructForNodes(_actorRef.agentRef.currentInterp);
            // Without a construct for the current nodes, FootIncline keeps its last value.
            if (currentConstruct != null)
            {
                // Stairs move FootIncline toward 0 and other constructs toward 1, at 4 units per
                // second.
                float stairInclineTarget = currentConstruct.isStairs ? 0.0f : 1.0f;
                _animator.SetFloat("FootIncline", Mathf.MoveTowards(_animator.GetFloat("FootIncline"), stairInclineTarget, Time.deltaTime * 4f));
            }

            // If controlled, try changing direction
            if (controlRotation && _actorRef.isControllable && !_used && !crawl)
            {
                // The turn-around is considered only while the agent is between exactly two nodes.
                if (_actorRef.agentRef.currentInterp.Count == 2)
                {
                    // A dot below -0.25 means the input points largely against the current facing.
                    if (Vector3.Dot(animator.transform.forward.normalized, _curInputDirection) < -0.25f)
                    {
                        // Requires more than 3 units/s of horizontal speed and a shallow Incline,
                        // below 0.5 either way.
                        if (_currentVelocity.xz3().magnitude > 3f && Mathf.Abs(animator.GetFloat("Incline")) < 0.5f)
                        {
                            // The saved velocity keeps the current speed but points along the new
                            // input; OnStateEnter restores it after the turn.
                            _savedVelocity = _currentVelocity.magnitude * _curInputDirection.normalized;
                            _animator.SetTrigger("TurnAround");
                            // Stops further movement in this state while the TurnAround animation
                            // takes over.
                            _used = true;
                        }
                    }
                }
            }

            // Update position
            if (!animator.IsInTransition(layerIndex))
            {
                // Root motion is applied unscaled.
                float rootPosMultiplier = 1f;
                // On a single node the position is resolved against AIOnly; otherwise it uses the
                // current valid surface.
                if (_actorRef.agentRef.currentInterp.Count == 1)
                    _actorRef.agentRef.SetPositionFromCurrent(animator.rootPosition, NavMeshSurfaceType.AIOnly, false, true, rootPosMultiplier);
                else
                    _actorRef.agentRef.SetPositionFromCurrent(animator.rootPosition, _currentValidSurface, false, true, rootPosMultiplier);

                // Incline
                Vector3 difference = _actorRef.agentRef.currentPos - _lastAdjustedPos;
                // Vertical change is pulled toward zero by a quarter of the forward distance; for
                // example y 0.2 with z 0.4 steps 0.1 and becomes 0.1.
                difference.y = Mathf.MoveTowards(difference.y, 0f, Mathf.Abs(difference.z) / 4f);

                // Flat constructs or near-zero movement ease Incline back to 0.
                if ((currentConstruct != null && currentConstruct.isFlat) || testMove.magnitude < 0.001f)
                {
                    float horInclineTarget = Mathf.Lerp(animator.GetFloat("Incline"), 0f, Time.deltaTime * 15f);
                    animator.SetFloat("Incline", Mathf.Clamp(horInclineTarget, -1f, 1f));
                }
                else
                {
                    // Slope angle scaled so 45 degrees maps to 1; e.g. rise 0.5 over move 1 gives
                    // asin(0.5)/pi*4 ≈ 0.67, then clamped to ±1. A rise larger than the move counts
                    // as vertical.
                    float horInclineTarget = Mathf.Asin(Mathf.Clamp(difference.y / testMove.magnitude, -1f, 1f)) / Mathf.PI * 4f;
                    // Incline is damped toward its target at rate 12 and clamped to ±1.
                    float horInclineDamp = Mathf.Lerp(animator.GetFloat("Incline"), horInclineTarget, Time.deltaTime * 12f);
                    animator.SetFloat("Incline", Mathf.Clamp(horInclineDamp, -1f, 1f));
                }

                // Stored only on frames outside an animator transition, so the next difference
                // spans all frames since the last update.
                _lastAdjustedPos = _actorRef.agentRef.currentPos;

                // Probe for next nodes
                foreach (Nav2DProbe probe in probes)
                {
                    // Non-controllable actors use aiOffset when the probe asks for it.
                    Vector3 probeOffset = (!_actorRef.isControllable && probe.useAIOffset) ? probe.aiOffset : probe.offset;
                    // The probe is sampled on any surface; the surface type is checked on the next
                    // test.
                    NavMeshPositionData probePositionData = _actorRef.agentRef.navMesh.SamplePositionFromOldPosition(_actorRef.agentRef.currentPosData, _actorRef.transform.TransformPoint(probeOffset),
                        NavMeshSurfaceType.Any, Vector3.zero);

                    // More than one interpolation node is required, so a lone node cannot start a
                    // transition.
                    if (probePositionData.interpNodes.Count > 1 && _actorRef.agentRef.navMesh.EvaluateFaceSurfaceType(probePositionData.interpNodes) == probe.surfaceType)
                    {
                        // The probed nodes must share a node with the agent's current ones, so
                        // only adjacent geometry is reachable.
                        List<NavMesh2DNode> common = NavMesh2D.GetNodesInCommon(probePositionData.interpNodes, _actorRef.agentRef.currentInterp);
                        if (common.Count > 0)
                        {
                            bool transition = true;
                            // Button and forward checks are skipped for non-controllable actors.
                            if (probe.requireButtonPress && _actorRef.isControllable)
                                transition = transition && _actorRef.isTraverseReady;
                            if (probe.requireForward && _actorRef.isControllable)
                            {
                                // Sharing a whole edge: the input must be nearly perpendicular to
                                // that edge (|dot| < 0.25), point toward the target construct, and
                                // be longer than 0.5.
                                if (common.Count == 2)
                                {
                                    Vector3 traverseDirection = (common[0].position - common[1].position).normalized;
                                    transition = transition &&
                                        Mathf.Abs(Vector3.Dot(_curInputDirection.normalized, traverseDirection)) < 0.25f &&
                                        Vector3.Dot(_curInputDirection.normalized, _actorRef.agentRef.navMesh.GetConstructForNodes(probePositionData.interpNodes).position - _animator.transform.position) > 0f &&
                                        _curInputDirection.magnitude > 0.5f;
                                }
                                else if (common.Count == 1 && (probePositionData.interpNodes.Count == 2 || _actorRef.agentRef.currentInterp.Count == 2))
                                {
                                    // Sharing one node: the input must be within about 32 degrees
                                    // (dot > 0.85) of the direction from the current construct to
                                    // that node, with or without its vertical part, and longer
                                    // than 0.5.
                                    NavMesh2DConstruct commonConstruct = _actorRef.agentRef.navMesh.GetConstructForNodes(_actorRef.agentRef.currentInterp);
                                    if (commonConstruct != null)
                                    {
                                        Vector3 commonPosition = commonConstruct.position;
                                        Vector3 traverseDirection = (common[0].position - commonPosition).normalized;
                                        Vector3 harshTraverseDirection = traverseDirection.xz3().normalized;
                                        transition = transition && (Vector3.Dot(_curInputDirection.normalized, traverseDirection) > 0.85f ||
                                            Vector3.Dot(_curInputDirection.normalized, harshTraverseDirection) > 0.85f) && _curInputDirection.magnitude > 0.5f;
                                    }
                                }
                                else
                                    transition = false;
                            }
                            // PLAYER LOCKOUT APPROACH
                            if (probe.surfaceType == NavMeshSurfaceType.AIOnly)
                                transition = transition && !_actorRef.isControllable;
                            // Climb and root-animation surfaces need either a controllable actor
                            // or a traverse-ready one; just above, AIOnly probes pass only for
                            // non-controllable actors.
                            if (probe.surfaceType == NavMeshSurfaceType.Climb || probe.surfaceType == NavMeshSurfaceType.RootAnimation)
                                transition = transition && (_actorRef.isControllable || _actorRef.isTraverseReady);

                            // Only move to connection if legal
                            if (transition)
                            {
                                // The transition record carries the probed nodes, the facing, the
                                // shared nodes and the sampled position into
                                // OnSurfaceTypeTransition.
                                NavMeshTransitionData transitionData = new NavMeshTransitionData();
                                transitionData.newNodes = probePositionData.interpNodes;
                                transitionData.direction = _currentDirection;
                                transitionData.nodesCrossed = common;
                                transitionData.newSurface = _actorRef.agentRef.navMesh.EvaluateFaceSurfaceType(probePositionData.interpNodes);
                                transitionData.newPos = probePositionData.position;
                                
                                // On a new surface type, IF it is new
                                if (transitionData.newSurface != _currentValidSurface)
                                    OnSurfaceTypeTransition(transitionData);
                                // The first passing probe ends the search, even when its surface
                                // matches the current one and no transition runs.
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        // Runs even when the movement body was skipped: normal input is consumed each frame, while
        // stagger mode keeps its input and saves the velocity.
        if (!staggerInput)
            _curInputDirection = Vector3.zero;
        else
            _savedVelocity = _currentVelocity.magnitude * _curInputDirection.normalized;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Nothing was subscribed on entry without an Actor, so there is nothing to remove.
        if (_actorRef == null)
            return;
	    // Removes the handlers added in OnStateEnter so a stopped state no longer reacts to input.
	    _actorRef.onMove -= OnMove;
	    _actorRef.onFaceDirection -= OnFaceDirection;
	    _actorRef.onClearMovementBuffer -= OnClearMovementBuffer;
        _actorRef.agentRef.onSurfaceTypeChange -= OnSurfaceTypeTransition;
    }

    // Inspect for surface transitions and make adjustments appropriately
    void OnSurfaceTypeTransition(NavMeshTransitionData transition)
    {
        // Transition to normal ground
        if (transition.newSurface == NavMeshSurfaceType.Normal)
        {
            // Returning to normal ground restores the agent's surface, animator speed and downward
            // projection.
            _actorRef.agentRef.currentSurfaceTypeAllowed = NavMeshSurfaceType.Normal;
            _animator.speed = 1f;
            _actorRef.agentRef.SetProjectionDir(Vector3.down);

            int selectIndex = 0;
            // An AI-only path leads back to normal movement sampling.
            if (_currentValidSurface == NavMeshSurfaceType.AIOnly)
                _currentValidSurface = NavMeshSurfaceType.Normal;
            // Leaving a climb sends the new position to every MatchTargetAnimState on this
            // animator; only crawling actors switch their sampling surface here.
            if (_currentValidSurface == NavMeshSurfaceType.Climb)
            {
                MatchTargetAnimState[] matchStates = _animator.GetBehaviours<MatchTargetAnimState>();
                foreach (MatchTargetAnimState matchState in matchStates)
                    matchState.SetTargetPos(transition.newPos);
                if (crawl)
                    _currentValidSurface = transition.newSurface;
            }

            // The out-animation index comes from the construct at the agent's current nodes, and
            // the Climb flag is cleared.
            NavMesh2DConstruct newConstruct = _actorRef.agentRef.navMesh.GetConstructForNodes(_actorRef.agentRef.currentInterp);
            if (newConstruct != null)
            {
                selectIndex = newConstruct.transitionAnimationIndexOut;
                _animator.SetInteger("AnimIndex", selectIndex);
                _animator.SetBool("Climb", false);
            }
        }
        
        // AI-only surfaces are adopted only by non-controllable actors.
        if (transition.newSurface == NavMeshSurfaceType.AIOnly && !_actorRef.isControllable)
        {
            _currentValidSurface = NavMeshSurfaceType.AIOnly;
            _actorRef.agentRef.currentSurfaceTypeAllowed = NavMeshSurfaceType.AIOnly;
        }
        if (transition.newSurface == NavMeshSurfaceType.Climb)
        {
            _actorRef.agentRef.currentSurfaceTypeAllowed = NavMeshSurfaceType.Climb;

            int selectIndex = 0;
            NavMesh2DConstruct newConstruct = _actorRef.agentRef.navMesh.GetConstructForNodes(transition.newNodes);
            // The climb-in animation index comes from the construct under the new nodes.
            selectIndex = newConstruct.transitionAnimationIndexIn;

            _animator.SetInteger("AnimIndex", selectIndex);
            _animator.SetBool("Climb", true);
            // Halts OnStateMove so the climb animation runs without input movement.
            _used = true;

            // Match Target
            Quaternion targetRot = Quaternion.LookRotation((newConstruct.position - _actorRef.transform.position).xz3());
            // Every match state receives a rotation that faces the construct's centre
            // horizontally.
            MatchTargetAnimState[] matchStates = _animator.GetBehaviours<MatchTargetAnimState>();
            foreach (MatchTargetAnimState matchState in matchStates)
                matchState.SetTargetRot(targetRot);

            // Places the agent at the transition position on the climb surface.
            _actorRef.agentRef.SetPositionFromCurrent(transition.newPos, NavMeshSurfaceType.Climb, true, false);
        }

        // Defaults for anim root motion
        if (transition.newSurface == NavMeshSurfaceType.RootAnimation)
        {
            // Defaults stay zero or identity when no single node was crossed.
            Vector3 transitionPos = Vector3.zero;
            Vector3 transitionRot = Vector3.zero;
            Quaternion transitionRotQuat = Quaternion.identity;
            // A zero projection direction is set for the root-animation jump.
            _actorRef.agentRef.SetProjectionDir(Vector3.zero);

            // Something was jumped off of
            if (transition.nodesCrossed.Count == 1)
            {
                // The single crossed node is where the jump starts.
                NavMesh2DNode jumpedFrom = transition.nodesCrossed[0];
                transitionPos = jumpedFrom.position;

                NavMesh2DNode intermediate = NavMesh2D.GetConnectionClosestToAngle(jumpedFrom, transition.direction, NavMeshSurfaceType.RootAnimation);
                // The step from the intermediate node continues in the transition direction.
                NavMesh2DNode next = NavMesh2D.GetConnectionClosestToAngle(intermediate, transition.direction);

                // Aims 0.25 units past the intermediate node toward the next one, or at the
                // intermediate node itself when there is no next node.
                if (next != null)
                    transitionRot = intermediate.position + (NavMesh2D.GetConnectionClosestToAngle(intermediate, transition.direction).position - intermediate.position).normalized * 0.25f;
                else
                    transitionRot = intermediate.position;
                // Only the horizontal part of the jump direction sets the rotation.
                transitionRotQuat = Quaternion.LookRotation((transitionRot - transitionPos).xz3());
            }

            // Ignore if crossing more than 1
            else if (transition.nodesCrossed.Count >= 2)
                return;

            // -1 means no animation; it stays so when no node was crossed, and then nothing is
            // triggered.
            int selectIndex = -1;

            // Logic for jumping from one section to another
            if (transition.newNodes.Count == 2 && transition.nodesCrossed.Count > 0)
            {
                // If the crossed node is the link's higher end, the out index is used; otherwise
                // the in index.
                NavMesh2DNodeLink nodeLink = transition.newNodes[0].GetLinkTo(transition.newNodes[1]);
                // If you are on the lower end, animate with transitionout for both
                if (transition.nodesCrossed[0] == nodeLink.higherNode)
                    selectIndex = nodeLink.transitionAnimationIndexOut;
                else
                    selectIndex = nodeLink.transitionAnimationIndexIn;
            }

            // Targets are pushed to all match states before AnimTransition fires, so they are in
            // place when the next state enters.
            if (selectIndex > -1)
            {
                MatchTargetAnimState[] matchStates = _animator.GetBehaviours<MatchTargetAnimState>();
                foreach (MatchTargetAnimState matchState in matchStates)
                    matchState.SetTargetPosRot(transitionRot, transitionRotQuat);

                _animator.SetInteger("AnimIndex", selectIndex);
                _animator.SetTrigger("AnimTransition");
                // Halts movement while the transition animation plays.
                _used = true;
            }
        }
    }
}
