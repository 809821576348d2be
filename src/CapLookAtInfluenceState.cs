using UnityEngine;

/// <summary>
/// Lowers the actor's look-at cap while active and restores it to 1 on leave; isMachine picks
/// whether state or sub-state-machine callbacks drive it.
/// </summary>
public class CapLookAtInfluenceState : StateMachineBehaviour
{
    public float cap;
    public bool isMachine = false;
    private bool _entered = false;
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Layers weighted 0.1 or less never apply the cap; _entered keeps repeated enters from
        // stacking and pairs each enter with one exit.
        if (!isMachine && animator.GetLayerWeight(layerIndex) > 0.1f && !_entered)
        {
            _entered = true;
            Actor actor = animator.GetComponent<Actor>();
            if (actor != null)
                actor.LerpLookAtCap(cap);
        }
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!isMachine && _entered)
        {
            // Cleared before restoring so a second exit without a new enter does nothing.
            _entered = false;
            Actor actor = animator.GetComponent<Actor>();
            if (actor != null)
                actor.LerpLookAtCap(1f);
        }
    }

    // OnStateMachineEnter is called when entering a state machine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // Sub-state-machine mode ignores layer weight, unlike the per-state path.
        if (isMachine && !_entered)
        {
            _entered = true;
            Actor actor = animator.GetComponent<Actor>();
            if (actor != null)
                actor.LerpLookAtCap(cap);
        }
    }

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (isMachine && _entered)
        {
            _entered = false;
            Actor actor = animator.GetComponent<Actor>();
            if (actor != null)
                actor.LerpLookAtCap(1f);
        }
    }
}
