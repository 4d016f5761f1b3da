/*
 * Forwards a child object's AttackPlayer call to the parent EnemyBehaviour using its default
 * damage.
 */
using UnityEngine;

public class EnemyCharacterScript : MonoBehaviour {
    EnemyBehaviour enemyBehaviour;

    private void Start() {
        enemyBehaviour = GetComponentInParent<EnemyBehaviour>();
    }

    private void AttackPlayer() {
        enemyBehaviour.AttackPlayer(enemyBehaviour.DefaultDamagePerHit);
    }

}
