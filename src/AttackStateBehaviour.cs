using UnityEngine;

/// <summary>
/// Picks a random attack variant each time the attack sub-state machine is entered, and drives the
/// IsAttacking bool that PlayerController uses for queueing.
/// </summary>
public class AttackStateBehaviour : StateMachineBehaviour
{
    private bool hasIsAttackingParameter;

    // Sets animator variables
    string attackParameterName = "AttackAnimationID";
    string isAttackingParameterName = "IsAttacking";

    int[] attackStateID = new int[] { 0, 1, 2, 3 };

    /// <summary>
    /// Clears IsAttacking when any attack state exits, so a queued punch can start.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(animator.HasParameter(isAttackingParameterName))
        {
            animator.SetBool(isAttackingParameterName, false);
        }
    }

    // OnStateMachineEnter is called when entering a statemachine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // Random.Range with ints excludes the upper bound, so the index stays within 0 to 3.
        int randomAttackAnimID = Random.Range(0, attackStateID.Length);

        animator.SetInteger(attackParameterName, attackStateID[randomAttackAnimID]);

        if(animator.HasParameter(isAttackingParameterName))
        {
            animator.SetBool(isAttackingParameterName, true);
        }
    }

    // OnStateMachineExit is called when exiting a statemachine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {

    }
}
