/*
 * Shows a three-second countdown overlay, then hides it and calls the stored callback. Show stops
 * any running countdown first, so a second Show restarts it and its callback replaces the earlier
 * one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UI.Abstract;
public class ContinuePanel : Screen<ContinuePanel>
{
    [SerializeField]
    Text countdownText;

    System.Action onComplete;

    public void Reset()
    {
        StopAllCoroutines();
    }

    public void Show(System.Action onComplete)
    {
        Reset();
        this.onComplete = onComplete;
        gameObject.GetComponentInChildren<Canvas>(true).gameObject.SetActive(true);
        countdownText.text = 3.ToString();
        StartCoroutine(StartCountdown());
    }

    IEnumerator StartCountdown()
    {
        float duration = 3, timeRemaining = duration;
        while (timeRemaining > 0)
        {
            countdownText.GetComponent<Animator>().SetTrigger("StartCountdown");
            // The realtime wait keeps counting while time scale is zero, and the text steps 3, 2,
            // 1, 0.
            yield return new WaitForSecondsRealtime(1);
            timeRemaining -= 1;
            countdownText.text = ((int)(timeRemaining)).ToString();
        }
        gameObject.GetComponentInChildren<Canvas>(true).gameObject.SetActive(false);
        onComplete();
    }
}
