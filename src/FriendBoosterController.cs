/*
 * Runs a screen where the player picks friend boosters from five options and pays for them in
 * coins. Awake links each UI element to its booster data from FriendBoosterManager, then replays
 * the picks already saved in chosenFriendBoosters so the screen shows them as selected. A click
 * calls BuyBooster, which works as a toggle: an element already in selectedBoosters is sold back
 * for a refund, and any other element is paid for, logged to analytics and tournament start data,
 * and marked as selected. selectedBoosters holds this screen's UI elements, while the manager's
 * chosenFriendBoosters holds the booster data that outlives the screen. Until the tutorial is
 * done, picks cost nothing and cannot be sold back.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using UI;
using UI.Abstract;
using UnityEngine;
using UnityEngine.UI;

public class FriendBoosterController : Screen<FriendBoosterController>
{
    /// <summary>
    /// Heading text. It shows the default prompt on open and after a sale, and a fresh pick
    /// replaces it with that booster's description.
    /// </summary>
    [SerializeField] private Text boosterDescription;
    [SerializeField] private FriendBoosterUIElement moreCoin;
    [SerializeField] private FriendBoosterUIElement morePower;
    [SerializeField] private FriendBoosterUIElement shield;
    /// <summary>
    /// TutorialConditions leaves only this element clickable while the tutorial is unfinished.
    /// </summary>
    [SerializeField] public FriendBoosterUIElement fullPower;
    [SerializeField] private FriendBoosterUIElement moreHealth;
    /// <summary>
    /// Membership in this list decides what a click does: a listed element is sold back and an
    /// unlisted one is bought.
    /// </summary>
    [SerializeField] private List<FriendBoosterUIElement> selectedBoosters;
    [SerializeField] private ButtonHitParticleConfig boosterButtonHitParticleConfig;
    private void Awake()
    {
        // Each lookup indexes the manager's dictionary directly, so a booster type with no entry
        // throws KeyNotFoundException and the rest of Awake does not run.
        SetFriendBooster(Manager<FriendBoosterManager>.Instance.friendBoosterDictionary[FriendBoosterType.MoreCoins], moreCoin);
        SetFriendBooster(Manager<FriendBoosterManager>.Instance.friendBoosterDictionary[FriendBoosterType.MorePower], morePower);
        SetFriendBooster(Manager<FriendBoosterManager>.Instance.friendBoosterDictionary[FriendBoosterType.Shield], shield);
        SetFriendBooster(Manager<FriendBoosterManager>.Instance.friendBoosterDictionary[FriendBoosterType.FullPower], fullPower);
        SetFriendBooster(Manager<FriendBoosterManager>.Instance.friendBoosterDictionary[FriendBoosterType.MoreHealth], moreHealth);

        // Replays picks saved from a previous visit with addNewChosenBoosters false, so the list
        // is not appended to while it is being iterated and nothing is counted twice. Coins are
        // still taken again for each replayed pick once the tutorial is done. A pick the coins no
        // longer cover is removed from the list, so the loop runs from the end.
        for (int i = Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Count - 1; i >= 0; i--)
        {
            FriendBoosterScriptableObject friend = Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i];
            UpdateSelectedBoosters(friend, i);
        }

        // SellBooster puts back this same string, so the default prompt appears both on open and
        // after a sale.
        boosterDescription.text = "Improve your game with the help of your friends!";
        // This runs after the replay above, so the replayed purchases are checked against the
        // balance before the one-time grant is added.
        ShowStartingCoin();
    }

    /// <summary>
    /// In a tournament game whose WillTournamentGameRecordData is 0, fills in the start record's
    /// date, app version, device identifier and session keys. Each key is added only if it is
    /// missing, so reopening the screen keeps the first values, and Dictionary.Add never meets a
    /// duplicate key. The date is local time in day/month/year form, for example 05/03/2024.
    /// </summary>
    private void Start()
    {
        if (TournamentManager.IsTournamentMode && TournamentManager.WillTournamentGameRecordData == 0)
        {
            string todaysDate = System.DateTime.Now.ToString("dd/MM/yyyy");

            if (!TournamentManager.tournamentGameStartDatas.ContainsKey("Date"))
            {
                TournamentManager.tournamentGameStartDatas.Add("Date", todaysDate);
            }

            if (!TournamentManager.tournamentGameStartDatas.ContainsKey("AppVersion"))
            {
                TournamentManager.tournamentGameStartDatas.Add("AppVersion", Singleton<VersionChecker>.Instance.CurrentVersionName);
            }

            if (!TournamentManager.tournamentGameStartDatas.ContainsKey("UserID"))
            {
                TournamentManager.tournamentGameStartDatas.Add("UserID", SystemInfo.deviceUniqueIdentifier);
            }

            if (!TournamentManager.tournamentGameStartDatas.ContainsKey("SessionID"))
            {
                TournamentManager.tournamentGameStartDatas.Add("SessionID", "YOUR_SESSION_ID");
            }
        }
    }

    /// <summary>
    /// Does nothing once the tutorial is done. Before that, it wipes every pick from both lists,
    /// restores the full power element's cost text and dimmed tint, and disables the other four
    /// buttons, so full power is the only booster the player can take.
    /// </summary>
    public void TutorialConditions()
    {
        if (!TutorialManager.IsTutorialDone)
        {
            Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Clear();
            selectedBoosters.Clear();
            fullPower.button.interactable = true;
            fullPower.costText.text = Manager<FriendBoosterManager>.Instance.friendBoosterDictionary[FriendBoosterType.FullPower].friendCost.ToString();
            fullPower.image.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            moreCoin.button.interactable =
                moreHealth.button.interactable =
                    shield.button.interactable =
                   morePower.button.interactable = false;
            fullPower.button.interactable = true;
        }
    }

    /// <summary>
    /// Maps a saved booster's type to the element on this screen and replays the purchase with
    /// addNewChosenBoosters false, so chosenFriendBoosters is not appended to again. A type outside
    /// the five cases is skipped without effect.
    /// </summary>
    private void UpdateSelectedBoosters(FriendBoosterScriptableObject friend, int index)
    {
        switch (friend.friendType)
        {
            case FriendBoosterType.MoreCoins:
                BuyBooster(moreCoin, false);
                break;
            case FriendBoosterType.MorePower:
                BuyBooster(morePower, false);
                break;
            case FriendBoosterType.Shield:
                BuyBooster(shield, false);
                break;
            case FriendBoosterType.FullPower:
                BuyBooster(fullPower, false);
                break;
            case FriendBoosterType.MoreHealth:
                BuyBooster(moreHealth, false);
                break;
        }
    }

    /// <summary>
    /// Binds one booster to its element. It shows the cost, stores the data, hides the check mark
    /// and swaps in a single click listener. RemoveAllListeners ensures that running setup again
    /// does not stack extra purchase calls on one click. The lambda captures this element, so each
    /// button toggles only its own booster.
    /// </summary>
    private void SetFriendBooster(FriendBoosterScriptableObject friend, FriendBoosterUIElement friendBoosterUIElement)
    {
        friendBoosterUIElement.costText.text = friend.friendCost.ToString();
        friendBoosterUIElement.friend = friend;
        friendBoosterUIElement.check.GetComponent<Image>().enabled = false;
        friendBoosterUIElement.button.onClick.RemoveAllListeners();
        friendBoosterUIElement.button.onClick.AddListener(() =>
        {
            BuyBooster(friendBoosterUIElement);
        });
    }

    /// <summary>
    /// A click and the Awake replay both end up here. Whether the element is already selected
    /// decides between selling it and buying it.
    /// </summary>
    private void BuyBooster(FriendBoosterUIElement friendBoosterUIElement, bool addNewChosenBoosters = true)
    {
        FriendBoosterScriptableObject friend = friendBoosterUIElement.friend;
        int index = EquippedIndex(friend);
        
        if (selectedBoosters.Contains(friendBoosterUIElement))
        {
            SellBooster(friendBoosterUIElement, index, friend.friendCost);
        }
        else
        {
            // The balance must be at least the cost, even during the tutorial when nothing is
            // charged. For example, 50 coins against a cost of 50 allows the purchase, while 49
            // coins does not.
            if (Singleton<UserDataManager>.Instance.Coin < friend.friendCost)
            {
                // When the coins fall short, the booster is dropped from the saved picks. A saved
                // pick that can no longer be afforded is therefore forgotten rather than kept for
                // the next visit.
                Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Remove(friend);
                // Runs when the popup reports completion. It adds the cost of every booster still
                // in chosenFriendBoosters back to the balance, then opens the shop's coin bundles
                // page. For example, two remaining picks costing 50 and 100 add 150 coins.
                Action onComplete = () =>
                {
                    for (int i = 0; i < Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Count; i++)
                    {
                        FriendBoosterScriptableObject item = Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i];
                        Singleton<UserDataManager>.Instance.Coin += item.friendCost;
                    }
                    ShopScreen.Load("coinBundles");
                };
                Singleton<GenericPopupManager>.Instance.Show("notenoughcoins", onComplete);
            }
            else
            {
                // Picks cost nothing during the tutorial. Afterwards, a balance of 120 with a cost
                // of 50 leaves 70.
                Singleton<UserDataManager>.Instance.Coin -= TutorialManager.IsTutorialDone ? friend.friendCost : 0;
                // In a tournament game that is recording, the booster's name is stored under its
                // GameActions key in both the tournament start data and the first-play analytics.
                // Otherwise only the analytics get it. The ContainsKey checks keep the first name
                // logged for each type and stop Dictionary.Add from throwing ArgumentException
                // when the same type is picked again.
                if (TournamentManager.IsTournamentMode && TournamentManager.WillTournamentGameRecordData == 0)
                {
                    switch (friend.friendType)
                    {
                        case FriendBoosterType.MoreCoins:
                            if (!TournamentManager.tournamentGameStartDatas.ContainsKey(GameActions.Select_Raju.ToString()))
                            {
                                TournamentManager.tournamentGameStartDatas.Add(GameActions.Select_Raju.ToString(), friend.friendName);
                            }

                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Raju.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Raju.ToString(), friend.friendName);
                            }
                            break;

                        case FriendBoosterType.MorePower:
                            if (!TournamentManager.tournamentGameStartDatas.ContainsKey(GameActions.Select_Dholu_Bholu.ToString()))
                            {
                                TournamentManager.tournamentGameStartDatas.Add(GameActions.Select_Dholu_Bholu.ToString(), friend.friendName);
                            }

                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Dholu_Bholu.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Dholu_Bholu.ToString(), friend.friendName);
                            }
                            break;

                        case FriendBoosterType.Shield:
                            if (!TournamentManager.tournamentGameStartDatas.ContainsKey(GameActions.Select_Kalia_Pehalwan.ToString()))
                            {
                                TournamentManager.tournamentGameStartDatas.Add(GameActions.Select_Kalia_Pehalwan.ToString(), friend.friendName);
                            }

                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Kalia_Pehalwan.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Kalia_Pehalwan.ToString(), friend.friendName);
                            }
                            break;

                        case FriendBoosterType.FullPower:
                            if (!TournamentManager.tournamentGameStartDatas.ContainsKey(GameActions.Select_Jaggu.ToString()))
                            {
                                TournamentManager.tournamentGameStartDatas.Add(GameActions.Select_Jaggu.ToString(), friend.friendName);
                            }

                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Jaggu.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Jaggu.ToString(), friend.friendName);
                            }
                            break;

                        case FriendBoosterType.MoreHealth:
                            if (!TournamentManager.tournamentGameStartDatas.ContainsKey(GameActions.Select_Chutki.ToString()))
                            {
                                TournamentManager.tournamentGameStartDatas.Add(GameActions.Select_Chutki.ToString(), friend.friendName);
                            }

                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Chutki.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Chutki.ToString(), friend.friendName);
                            }
                            break;
                    }
                }
                else
                {
                    // Outside a recording tournament game, only the first-play analytics record
                    // the pick, again once per booster type.
                    switch (friend.friendType)
                    {
                        case FriendBoosterType.MoreCoins:                        
                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Raju.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Raju.ToString(), friend.friendName);
                            }
                            break;

                        case FriendBoosterType.MorePower:
                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Dholu_Bholu.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Dholu_Bholu.ToString(), friend.friendName);
                            }
                            break;

                        case FriendBoosterType.Shield:
                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Kalia_Pehalwan.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Kalia_Pehalwan.ToString(), friend.friendName);
                            }
                            break;

                        case FriendBoosterType.FullPower:
                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Jaggu.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Jaggu.ToString(), friend.friendName);
                            }
                            break;

                        case FriendBoosterType.MoreHealth:
                            if (!AnalyticsData.firstPlayGameDataDictionary.ContainsKey(GameActions.Select_Chutki.ToString()))
                            {
                                AnalyticsData.firstPlayGameDataDictionary.Add(GameActions.Select_Chutki.ToString(), friend.friendName);
                            }
                            break;
                    }
                }
                
                // Gives the element its selected look: the check mark shows, the cost badge's
                // background image hides, the tint is full white and the particle object turns on.
                // SellBooster undoes each of these.
                friendBoosterUIElement.check.GetComponent<Image>().enabled = true;
                friendBoosterUIElement.costText.transform.parent.GetComponent<Image>().enabled = false;
                friendBoosterUIElement.image.color = Color.white;
                friendBoosterUIElement.particle.SetActive(true);
                // Both fresh and replayed purchases add the element here, so the next click on it
                // takes the sell branch.
                selectedBoosters.Add(friendBoosterUIElement);
                // Only a real click plays the buy sound, saves the pick and shows its description.
                // A replay skips these steps because the pick is already saved.
                if (addNewChosenBoosters)
                {
                    MasterAudio.PlaySoundAndForget("ui_buttonBuy");
                    Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Add(friendBoosterUIElement.friend);
                    boosterDescription.text = friend.friendDesc;
                }

                // On the first tutorial step, a purchase refreshes the coin display on the booster
                // screen, shows the next button and moves the tutorial forward.
                if (!TutorialManager.IsTutorialDone && Screen<TutorialBoosterScreen>.Instance.CurrentTutorialIndex == 0)
                {
                    Screen<BoosterScreen>.Instance.navPanel.UpdateCoin(Singleton<UserDataManager>.Instance.Coin);
                    Screen<TutorialBoosterScreen>.Instance.nextTutorialButton.SetActive(true);
                    Screen<TutorialBoosterScreen>.Instance.NextTutorial();
                }
            }
        }
    }

    private int EquippedIndex(FriendBoosterScriptableObject friend)
    {
        for (int i = 0, count = selectedBoosters.Count; i < count; i++)
        {
            if (selectedBoosters[i] == friend)
            {
                return i;
            }
        }
        return -1;
    }

    private void SpawnParticle(RectTransform sourceRect)
    {
        var prefab = boosterButtonHitParticleConfig.prefab;
        if (prefab != null)
        {
            Vector3 spawnPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, sourceRect.position);

            GameObject buttonHitGo = GameObject.Instantiate(prefab);
            Singleton<ScreenSpaceManager>.Instance.MoveTo(buttonHitGo.transform, spawnPosition);
            ParticleSystem particle = buttonHitGo.GetComponentInChildren<ParticleSystem>();
            if (particle != null)
            {
                Destroy(buttonHitGo, particle.duration);
            }
        }
    }

    /// <summary>
    /// Has no effect before the tutorial is done, so tutorial picks stay fixed. Otherwise it
    /// refunds the cost passed in, returns the element to its unselected look and removes the pick
    /// from both lists. For example, a balance of 70 with a cost of 50 becomes 120.
    /// </summary>
    private void SellBooster(FriendBoosterUIElement friendBoosterUIElement, int index, int cost)
    {
        if (!TutorialManager.IsTutorialDone)
            return;

        MasterAudio.PlaySoundAndForget("ui_buttonclick");
        Singleton<UserDataManager>.Instance.Coin += cost;
        // Along with undoing what BuyBooster changed, it re-enables the button, cost layout group
        // and coin icon, so the element always ends in the same unselected state.
        friendBoosterUIElement.button.interactable = true;
        friendBoosterUIElement.costText.text = cost.ToString();
        friendBoosterUIElement.costLayoutGroup.enabled = true;
        friendBoosterUIElement.check.GetComponent<Image>().enabled = false;
        friendBoosterUIElement.coinImageGameObject.SetActive(true);
        friendBoosterUIElement.costText.transform.parent.GetComponent<Image>().enabled = true;
        // This half-transparent grey marks an element as not selected, and TutorialConditions uses
        // the same tint for full power.
        friendBoosterUIElement.image.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        friendBoosterUIElement.particle.SetActive(false);
        selectedBoosters.Remove(friendBoosterUIElement);
        // List.Remove takes out only the first matching entry and does nothing when the booster is
        // not in the list.
        Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Remove(friendBoosterUIElement.friend);
        boosterDescription.text = "Improve your game with the help of your friends!";
    }

    /// <summary>
    /// Grants 200 coins one time, using a flag kept by SaveCore. Setting the flag right after the
    /// grant stops later visits from paying it again.
    /// </summary>
    private void ShowStartingCoin()
    {
        if (!SaveCore.IsStartCoinReceived())
        {
            Singleton<UserDataManager>.Instance.Coin += 200;
            SaveCore.StartCoinReceive();
        }    
    }
}
