using UnityEngine;

/// <summary>
/// Destroys the animator's whole GameObject once this state is left, after a short delay.
/// </summary>
public class DestroyOnExitState : StateMachineBehaviour
{
    public float delay = 0.01f;

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Runs on every exit, so any transition out of this state removes the object.
        Destroy(animator.gameObject, delay);
    }
}
