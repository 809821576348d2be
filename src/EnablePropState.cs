using UnityEngine;
using System.Collections;

/// <summary>
/// Mounts and shows or hides a prop after a delay on enter, and immediately on exit, only when the
/// character has that prop.
/// </summary>
public class EnablePropState : StateMachineBehaviour
{
    // Prop key name
    public string prop = string.Empty;
    public bool enable = true;
    public float delay = 0.5f;
    public string mount = string.Empty;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetComponent<CharacterProps>() != null && animator.GetComponent<CharacterProps>().HasProp(prop))
        {
            YieldHelper.StartCoroutine(EnableDelayed(animator, delay));
        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetComponent<CharacterProps>() != null && animator.GetComponent<CharacterProps>().HasProp(prop))
        {
            // Exit repeats the same toggle with no delay, not the opposite one.
            YieldHelper.StartCoroutine(EnableDelayed(animator, 0f));
        }
    }

    System.Collections.IEnumerator EnableDelayed(Animator animator, float mydelay)
    {
        // Runs on YieldHelper, so it still completes if this state is already left; later calls
        // can land in either order.
        yield return new WaitForSeconds(mydelay);
        animator.GetComponent<CharacterProps>().SetPropToMount(prop, mount);
        if (enable)
            animator.GetComponent<CharacterProps>().EnableProp(prop);
        else
            animator.GetComponent<CharacterProps>().DisableProp(prop);
    }
}
