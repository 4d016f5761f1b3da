/*
 * Caches the character's Animator and relays three parameterless notifications (attack completed,
 * land, land recover) to C# events that other components subscribe to.
 */
using UnityEngine;

public class CharacterBehaviour : MonoBehaviour {
    #region Components

    internal Animator CharacterAnimator { get; private set; }

    #endregion

    #region Events

    internal event System.Action OnAttackCompletedEvent;
    internal event System.Action OnLandCompletedEvent;
    internal event System.Action OnLandRecoverCompletedEvent;
    #endregion

    private void Awake() {
        CharacterAnimator = GetComponent<Animator>();
    }

    /// <summary>
    /// The null check skips invocation when nothing has subscribed; Land and LandRecover use the
    /// same pattern.
    /// </summary>
    private void OnAttackCompleted() {
        if (OnAttackCompletedEvent != null) {
            OnAttackCompletedEvent.Invoke();
        }
    }

    private void Land() {
        if (OnLandCompletedEvent != null) {
            OnLandCompletedEvent.Invoke();
        }
    }

    private void LandRecover() {
        if (OnLandRecoverCompletedEvent != null) {
            OnLandRecoverCompletedEvent.Invoke();
        }
    }
}
