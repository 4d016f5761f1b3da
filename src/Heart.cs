/*
 * Sets the heart's idle animation speed from the player's health, so lower health means a faster
 * idle animation.
 */
using UnityEngine;

public class Heart : MonoBehaviour{
    public Animator animator;

    private void OnEnable()
    {
        animator = GetComponent<Animator>();
    }

    public void CheckHealth(float playerHealth)
    {
        // Thresholds are inclusive: health 2 gives speed 5, health 4 gives 3, and 4.5 gives 1.
        if (playerHealth <= 2)
        {
            animator.SetFloat("IdleSpeed", 5);
        }
        else if (playerHealth <= 4)
        {
            animator.SetFloat("IdleSpeed", 3);
        }
        else
        {
            animator.SetFloat("IdleSpeed", 1);

        }
    }
}
