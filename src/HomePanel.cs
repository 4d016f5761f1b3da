/*
 * Home screen panel that plays its in animation on Awake and a landing sound on Start. Exit stops
 * the panel taking clicks by disabling its raycaster, plays the out animation and also exits the
 * tournament panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

/*
 * Allows the player to navigate away to another part of the game
 */
public class HomePanel : MonoBehaviour
{
	void Awake ()
	{
		GetComponent<Animator>().SetTrigger("TransitionIn");
	}

	private void Start()
	{
		MasterAudio.PlaySoundAndForget("ui_bheem_land");
	}

	IEnumerator ShowingInterstitial()
    {
		yield return new WaitForSecondsRealtime(5);
		Singleton<AppnextManager>.Instance.ShowStaticInterstitial();
		yield return null;
    }

	public void Exit()
	{
		GetComponentInChildren<GraphicRaycaster>().enabled = false;
		GetComponent<Animator>().SetTrigger("TransitionOut");
		UI.Abstract.Screen<TournamentPanel>.Instance.Exit();
	}
}
