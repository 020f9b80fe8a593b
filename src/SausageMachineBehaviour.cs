/*
 * Clears the animator's Fire flag as a FireRight or FireLeft state starts, and the Reload flag as
 * Reload ends, so each bool works as a one-shot request.
 */
using UnityEngine;

public class SausageMachineBehaviour : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("FireRight") || stateInfo.IsName("FireLeft")) 
        {
            animator.SetBool("Fire", false);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("Reload"))
        {
            animator.SetBool("Reload", false);
        }
    }
}
