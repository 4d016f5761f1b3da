/*
 * Top navigation bar that shows the player's coin total and keeps it in step with the user data
 * manager through OnCoinChanged, which is subscribed on Awake and removed on destroy. Tapping the
 * coin display exits the panel and opens the shop's coin bundles. The free coin button plays a
 * rewarded ad and then shows a popup with the coins earned.
 */
using System.Collections.Generic;
using TALDEVIO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

/*
 * Allows the player to navigate away to another part of the game
 */
public class NavigationPanel : QGMonobehaviour
{
	public Image mainBackground;
	public Image backButton;
	public Image freeCoinButton;
	public Image coinContainer;
	public Image coinIcon;
	public Text coinText;

	private int coin;

	private void Awake()
    {
        // Runs while coin is still 0, so the first update plays CoinEarn whenever the stored total
        // is above zero.
        UpdateCoin(Singleton<UserDataManager>.Instance.Coin);
        Singleton<UserDataManager>.Instance.OnCoinChanged += UpdateCoin;
		Button btnCoinContainer = coinText.transform.parent.GetComponent<Button>();
		if(btnCoinContainer != null)
        {
			btnCoinContainer.onClick.AddListener(() =>
			{
				Exit();
				UI.ShopScreen.Load("coinBundles");
			});
        }
		GetComponent<Animator>().SetTrigger("TransitionIn");
	}

	private void OnDestroy()
	{
		// The manager may already be destroyed when this panel is, so it is checked before
		// unsubscribing.
		if (Singleton<UserDataManager>.Instance)
		{
            Singleton<UserDataManager>.Instance.OnCoinChanged -= UpdateCoin;
		}
	}

	public void Exit()
	{
		GetComponentInChildren<GraphicRaycaster>().enabled = false;
		GetComponent<Animator>().SetTrigger("TransitionOut");
		// On the first booster tutorial step, before the tutorial is done, leaving this panel
		// takes 40 coins from the user's total.
		if(!TutorialManager.IsTutorialDone && TutorialBoosterScreen.Instance != null && TutorialBoosterScreen.Instance.CurrentTutorialIndex == 0)
        {
			Singleton<UserDataManager>.Instance.Coin -= 40;
		}
	}

	public void UpdateCoin(int value)
	{
		// Equal values count as spending, so an unchanged total plays CoinSpend.
		if (value > coin)
		{
			coinContainer.GetComponent<Animator>().SetTrigger("CoinEarn");
		}
		else
		{
			coinContainer.GetComponent<Animator>().SetTrigger("CoinSpend");
		}
		coin = value;
		coinText.text = value.ToString();
	}

	public void OnFreeCoinButtonClick()
	{
		MasterAudio.PlaySoundAndForget("ui_buttonclick");
		Singleton<IronSourceManager>.Instance.ShowRewardedAds(() =>
		{
			// Runs only when the ad manager calls back; the earned amount fills the [coins]
			// placeholder of the adsfreecoinbutton popup.
			int earnAmount = Singleton<UserDataManager>.Instance.EarnCoinByRewardable("adsfreecoinbutton");
			var replace = new Dictionary<string, string>();
			replace.Add("[coins]", earnAmount.ToString());
			Singleton<GenericPopupManager>.Instance.Show("adsfreecoinbutton", null, replace);
		});
	}
}
