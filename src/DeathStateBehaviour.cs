using UnityEngine;

/// <summary>
/// Picks one of two death animations at random each time the death sub-state machine is entered.
/// </summary>
public class DeathStateBehaviour : StateMachineBehaviour
{
    string deathParameterName = "DeathAnimationID";

    int[] deathStateID = new int[] { 0, 1 };

    // OnStateMachineEnter is called when entering a statemachine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        int randomDeathAnimID = Random.Range(0, deathStateID.Length);

        animator.SetInteger(deathParameterName, deathStateID[randomDeathAnimID]);
    }
}
