/*
 * Settings popup whose sliders read and write the saved music and sound effect volumes, with
 * actions to retry or leave the current game and to open credits. Show animates the panel in and
 * stops any pending close, while Close animates it out and deactivates it after a quarter second.
 * Escape closes it only when no generic popup is shown and no gameplay screen exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UI;

/*
 * Controls the display of the OptionsPanel
 */
public class OptionsPanel : MonoBehaviour
{
	public Slider musicSlider;
	public Slider soundFxSlider;

	Coroutine exitCoroutine;

	private void Awake()
	{
        // A missing saved volume defaults to full, 1. The listeners are added after these values
        // are set, so the initial values are not written back.
        musicSlider.normalizedValue = PersistentAudioSettings.MusicVolume.HasValue ? PersistentAudioSettings.MusicVolume.Value : 1f;
        soundFxSlider.normalizedValue = PersistentAudioSettings.MixerVolume.HasValue ? PersistentAudioSettings.MixerVolume.Value : 1f;
		musicSlider.onValueChanged.AddListener((normalizedValue) => 
		{
			PersistentAudioSettings.MusicVolume = normalizedValue;
		});
        soundFxSlider.onValueChanged.AddListener((normalizedValue) =>
        {
            PersistentAudioSettings.MixerVolume = normalizedValue;
        });
    }

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !Singleton<GenericPopupManager>.Instance.isShown && GameplayScreen.Instance == null)
		{
			Close();
		}
	}

	public void Show()
	{
		if (exitCoroutine != null)
		{
			StopCoroutine(exitCoroutine);
		}
		MasterAudio.PlaySoundAndForget("ui_buttonclick");
		if(!GameplayScreen.Instance)
        {
			AnalyticsData.SendFirstMainMenuScreenDataAnalytics("Settings");
		}
		gameObject.SetActive(true);
		GetComponent<Animator>().SetTrigger("TransitionIn");
	}

	public void Close()
	{
		MasterAudio.PlaySoundAndForget("ui_buttonclick");
		GetComponent<Animator>().SetTrigger("TransitionOut");
		exitCoroutine = StartCoroutine(Exiting());
	}

	IEnumerator Exiting()
	{
		yield return new WaitForSeconds(0.25f);
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Retry and Exit close the panel first, then act on the gameplay screen only if one exists;
	/// outside gameplay they only close.
	/// </summary>
	public void Retry()
	{
		Close();
		if(GameplayScreen.Instance)
        {
			GameplayScreen.Instance.Retry();
		}
	}

	public void ViewCredits()
	{
		Close();
		UI.Abstract.Screen<MainScreen>.Instance.OnCreditsScreenClick();
	}

	public void Exit()
	{
		MasterAudio.PlaySoundAndForget("ui_buttonclick");
		Close();
		if(GameplayScreen.Instance)
        {
			GameplayScreen.Instance.Exit();
		}
	}
}
