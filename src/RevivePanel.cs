/*
 * Shows a timed revive prompt. Show opens the canvas, plays the intro transition, restarts the
 * countdown and binds the button to hide the panel and then run the revive callback. Update counts
 * down with unscaled time, so the countdown keeps running even when Time.timeScale is zero. When
 * it reaches zero the panel hides and calls the failure callback once, because Hide clears
 * isShown.
 */
using UnityEngine;
using UnityEngine.UI;
using TALDEVIO;

public class RevivePanel : UI.Abstract.Screen<RevivePanel>
{
    public Button reviveButton;
    public Text reviveText;
    public Image reviveImage;

    public float totalTimer;
    public float timeRemaining;

    bool isShown = false;

    System.Action onFailed;
    int timeDisplayed;

	public void Show(float timer, System.Action onRevive, System.Action _onFailed)
	{
		GetComponentInChildren<Canvas>(true).gameObject.SetActive (true);
		GetComponent<Animator> ().SetTrigger ("TransitionIn");
        timeRemaining = totalTimer = timer;
        isShown = true;
        onFailed = _onFailed;
        // Clearing the listeners first stops a second Show from stacking an earlier revive
        // callback onto the button.
        reviveButton.onClick.RemoveAllListeners();
        reviveButton.onClick.AddListener(() => 
        {
            Hide();
            onRevive();
        });
        onFailed = _onFailed;

        UpdateInfo();
    }

    void UpdateInfo()
    {
        // The label changes only when the rounded-up seconds change. For example, 2.3 left shows
        // "Revive ( 3 secs)" and 0.4 left shows "Revive ( 1 sec)".
        if(timeDisplayed != Mathf.CeilToInt(timeRemaining))
        {
            timeDisplayed = Mathf.CeilToInt(timeRemaining);

            reviveText.text = "Revive ( " + timeDisplayed;
            reviveText.text += timeDisplayed > 1 ? " secs)" : " sec)";
        }

        reviveImage.fillAmount = timeRemaining / totalTimer;

    }

    private void Update()
    {
        if(isShown)
        {
            if (timeRemaining <= 0)
            {
                Hide();
                if (onFailed != null) onFailed();   
            }
            else
            {
                timeRemaining -= Time.unscaledDeltaTime;
                UpdateInfo();
            }
        }
    }

    void Hide()
    {
        isShown = false;
		GetComponentInChildren<Canvas>(true).gameObject.SetActive (false);
    }
}
