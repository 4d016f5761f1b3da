/*
 * Runs the end-of-game results screen. Awake shows the current coin total and makes the coin
 * label's parent button open the coin-bundle shop. It then calls Load with the stored game result,
 * which saves the best score, counts the retry, and switches between tournament and normal
 * layouts. In tournament mode Load also submits the score, with a retry popup if that fails. Start
 * plays the intro animation, credits the earned coins and starts coroutines that tick the score
 * counter, burst a particle on the score at 3 s and fly coin orbs to the total. Each navigation
 * handler records analytics, calls Exit and loads the next screen.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TORVONO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.Panel
{
    public class PayoutPanel : MonoBehaviour
    {
        [SerializeField] private Text scoreText;
        [SerializeField] private Text highscoreLabel;
        [SerializeField] private Text bestText;
        [SerializeField] private Text comboText;
        [SerializeField] private Text coinText;
        [SerializeField] private GameObject doubleCoinButton;
        [SerializeField] private Image earnedCoinIcon;
        [SerializeField] private Image totalCoinIcon;
        [SerializeField] private Text totalCoinText;
        [SerializeField] private Button tournamentMainButton;
        /// <summary>
        /// Load turns one of these two sets on and the other off, depending on tournament mode.
        /// </summary>
        [SerializeField] private GameObject[] normalUI;
        [SerializeField] private GameObject[] tournamentUI;

        /// <summary>
        /// On a player's first tournament, TournamentFirstTime greys these out at half alpha and
        /// makes them non-interactable.
        /// </summary>
        [SerializeField] private Button[] tournamentButtonsToDisable;
        [SerializeField] private GameObject arrowForLeaderboard;

        [SerializeField] private GameObject scoreCounterContainer;
        [SerializeField] private GameObject scoreCounter;

        [SerializeField] private Animator bheemAnimator;
        [SerializeField] private PayoutPanelButtons payoutButtons;
        public OrbParticleConfig coinOrbParticleConfig;

        [SerializeField] private ButtonHitParticleConfig scoreButtonHitParticleConfig;

        /// <summary>
        /// Set by Load and then read by Start, the coroutines and ShowAdsCompleted. Awake calls
        /// Load, so it is filled in before Start runs.
        /// </summary>
        private GameResultData gameResultData;

        private void Awake()
        { 
            // Open shop from payout
            totalCoinText.text = UserDataManager.Instance.Coin.ToString();
            // If the label's parent has no Button, no shop shortcut is wired.
            Button totalCoinBtn = coinText.transform.parent.GetComponent<Button>();
            if (totalCoinBtn != null)
                totalCoinBtn.onClick.AddListener(() =>
                {
                    Exit();
                    ShopScreen.Load("coinBundles");
                });
            Load(UserDataManager.Instance.gameResult);
        }

        public void Load(GameResultData data)
        {

            FlurryAnalytics.Instance.LogEventWithParameters("PayoutResult", new Dictionary<string, string>() { { "score", data.score.amount.ToString() }, { "coins", data.coin.amount.ToString() } });
            // Each key is added only once per recording. WillTournamentEndRecordData stays 0 until
            // Exit logs the collected data and sets it to 1.
            if (TournamentManager.IsTournamentMode && TournamentManager.WillTournamentEndRecordData == 0) // Analytics first play key reference sheet
            {
                if (!TournamentManager.tournamentGameEndDatas.ContainsKey("Currency"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("Currency", data.coin.amount.ToString());
                }
            }

            UserDataManager.Instance.EvaluateOverallResult();
            // Increments every time a payout is loaded.
            UserDataManager.Instance.sessionResult.retryCount++;
            gameResultData = data;

            scoreText.text = gameResultData.score.amount.ToString();
            comboText.text = gameResultData.maxCombo.ToString();
            coinText.text = gameResultData.coin.amount.ToString();

            // The comparison is strict, so tying the best score leaves it unchanged. The best is
            // saved before bestText is written below.
            var newHighScore = gameResultData.score.amount > UserDataManager.Instance.BestScore;
            if (newHighScore)
            {
                UserDataManager.Instance.BestScore = gameResultData.score.amount;
            }

            if (TournamentManager.IsTournamentMode)
            {
                // In tournament mode every button stays hidden until SubmitScore succeeds or the
                // player cancels the retry.
                payoutButtons.WillEnableButtons(false, true);
                tournamentMainButton.interactable = false;
                for (int index = 0; index < tournamentUI.Length; index++)
                {
                    tournamentUI[index].SetActive(true);
                }
                for (int index = 0; index < normalUI.Length; index++)
                {
                    normalUI[index].SetActive(false);
                }

                // Resets the attempt counter before the first submission.
                AnalyticsData.SubmitScoreAttempt = 0;
                SubmitScore();
            }
            else
            {
                payoutButtons.WillEnableButtons(true, false);
                for (int index = 0; index < normalUI.Length; index++)
                {
                    normalUI[index].SetActive(true);
                }
                for (int index = 0; index < tournamentUI.Length; index++)
                {
                    tournamentUI[index].SetActive(false);
                }
            }
            // These run after the WillEnableButtons calls above. In tournament mode the compete
            // button therefore shows even while the others are hidden for submission, unless the
            // tutorial block below hides everything again.
            payoutButtons.competeButton.gameObject.SetActive(TournamentManager.IsTournamentMode);
            payoutButtons.playButton.gameObject.SetActive(!TournamentManager.IsTournamentMode);

            // The first payout after the tutorial hides all buttons. Outside tournament mode it
            // returns to the main screen after 7 s on its own. Setting the flag keeps this from
            // happening again.
            if (!TutorialManager.IsTutorialPayoutDone)
            {
                payoutButtons.WillEnableButtons(false, false);
                AnalyticsData.SendFirstTutorialDataAnalytics(gameResultData.coin.amount, gameResultData.score.amount);

                if (!TournamentManager.IsTournamentMode)
                {
                    StartCoroutine(WaitToGoToMainScreenAfterTutorial(waitTime: 7.0f));
                }

                TutorialManager.IsTutorialPayoutDone = true;
            }

            bestText.text = UserDataManager.Instance.BestScore.ToString();

            // Hide the double coin button if no coins earned
            if (gameResultData.coin.amount <= 0)
            {
                doubleCoinButton.gameObject.SetActive(false);
            }

            gameObject.SetActive(true);
        }

        #region Animation Handlers

        /// <summary>
        /// Shows a loading overlay and submits the score. On success it restores the buttons and
        /// applies first-tournament styling. On failure it hides the buttons and shows a popup: OK
        /// hides the overlay and calls SubmitScore again, which can repeat as long as OK is chosen.
        /// Cancel finishes the same way as a success.
        /// </summary>
        private void SubmitScore()
        {
            AnalyticsData.SendSubmitTournamentScoreAttempt(ATNetwork.Instance.credential.sessionId);
            LoadingPanel.Instance.ShowLoading("SUBMITTING SCORE...");
            ATSampleFlowHelper.SubmitScore(gameResultData.score.amount,
                              onSuccess: () =>
                              {
                                  payoutButtons.WillEnableButtons(true, true);
                                  TournamentFirstTime();
                                  LoadingPanel.Instance.HideLoading();
                              },
                              onFailure: () =>
                              {
                                  payoutButtons.WillEnableButtons(false, true);

                                  var errorMessage = new PopupMessage("Error!", "There is an error in sending your score. Would you like to try again?", "OK", cancelButtonText: "CANCEL");

                                  GenericPopupManager.Instance.Show(errorMessage, onOk: () =>
                                  {
                                      LoadingPanel.Instance.HideLoading();
                                      SubmitScore();
                                  },
                                  onCancel: () =>
                                  {
                                      payoutButtons.WillEnableButtons(true, true);
                                      TournamentFirstTime();
                                      LoadingPanel.Instance.HideLoading();
                                  });
                              });
        }

        /// <summary>
        /// IsTournamentFirstTime is 0 until GoToTournamentScene sets it to 1. While it is 0, the
        /// listed buttons are locked and the leaderboard arrow is shown.
        /// </summary>
        private void TournamentFirstTime()
        {
            if (TournamentManager.IsTournamentFirstTime == 0)
            {
                for (int i = 0; i < tournamentButtonsToDisable.Length; i++)
                {
                    tournamentButtonsToDisable[i].interactable = false;
                    tournamentButtonsToDisable[i].GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                }
                arrowForLeaderboard.SetActive(true);
            }
        }

        void Start()
        {
            GetComponent<Animator>().SetTrigger("TransitionIn");
            // Analytics Payout End
            if (TournamentManager.IsTournamentMode && TournamentManager.WillTournamentEndRecordData == 0) // Analytics first play key reference sheet
            {
                // Local date in day/month/year form. Like the other keys, it is stored only if not
                // already present.
                string currentDate = System.DateTime.Now.ToString("dd/MM/yyyy");
                if (!TournamentManager.tournamentGameEndDatas.ContainsKey("Date"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("Date", currentDate);
                }

                if (!TournamentManager.tournamentGameEndDatas.ContainsKey("AppVersion"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("AppVersion", VersionChecker.Instance.CurrentVersionName);
                }

                if (!TournamentManager.tournamentGameEndDatas.ContainsKey("UserID"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("UserID", SystemInfo.deviceUniqueIdentifier);
                }

                if (!TournamentManager.tournamentGameEndDatas.ContainsKey("SessionID"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("SessionID", "YOUR_ANALYTICS_SESSION_ID");
                }
            }

            StartCoroutine(SpawningScoreCounter());
            StartCoroutine(SpawningScoreButtonHitParticle());
            // The coins are credited before the orb animation. SpawningCoinOrbs subtracts amount
            // from this already-credited total to find where its running count starts.
            UserDataManager.Instance.Coin += gameResultData.coin.amount;
            // The 4 s delay lets the score particle, which fires at 3 s, play first.
            StartCoroutine(SpawningCoinOrbs(gameResultData.coin.amount, 4.0f));

            // leaderboard score submission
            GooglePlayServicesManager.Instance.SubmitLeaderboardScore(gameResultData.score.amount);

            // achievement evaluation
            AchievementManager.Instance.EvaluateEndGame();
        }

        #endregion

        #region Animation Coroutines

        /// <summary>
        /// Fills every text but the last two with a random digit from 0 to 9. The second-to-last
        /// copies texts[0] and the last copies texts[1]. For five texts, indices 0–2 get random
        /// digits, 3 repeats 0 and 4 repeats 1. At least two texts are needed, since the last one
        /// reads texts[1].
        /// </summary>
        private void RandomizeTextNumbers(Text[] texts)
        {
            for (int i = 0, n = texts.Length; i < n; i++)
            {
                if (i >= (n - 1))
                {
                    texts[i].text = texts[1].text;
                }
                else if (i >= (n - 2))
                {
                    texts[i].text = texts[0].text;
                }
                else
                {
                    texts[i].text = Random.Range(0, 10).ToString();
                }
            }
        }

        private IEnumerator SpawningScoreCounter()
        {
            MasterAudio.PlaySoundAndForget("highscore_count");  
            scoreCounter.GetComponent<Animator>().SetFloat("speedMultiplier", 1.5f);
            RandomizeTextNumbers(scoreCounter.GetComponentsInChildren<Text>());

            var score = gameResultData.score.amount;
            if (score > 0)
            {
                // The extra counter count is the floor of log10(score). A score of 4520 gives
                // log10 of about 3.66, so 3 clones spawn every 2/3 s with speeds 1.75, 2.0 and
                // 2.25. Scores from 1 to 9 spawn none.
                int digits = (int)Mathf.Log10(score);
                float duration = 2.0f;
                for (int i = 0; i < digits; i++)
                {
                    yield return new WaitForSeconds(duration / digits);
                    var go = Instantiate(scoreCounter, scoreCounter.transform.parent);
                    float speedMultiplier = 1.5f + (0.25f * (i + 1));
                    go.GetComponent<Animator>().SetFloat("speedMultiplier", speedMultiplier);
                    RandomizeTextNumbers(go.GetComponentsInChildren<Text>());
                }
            }
        }

        /// <summary>
        /// After 3 s this swaps the counting sound for the high-score sound and spawns the hit
        /// particle at the score text's screen position.
        /// </summary>
        private IEnumerator SpawningScoreButtonHitParticle()
        {
            yield return new WaitForSeconds(3.0f);
            MasterAudio.StopAllOfSound("highscore_count");
            MasterAudio.PlaySoundAndForget("highscore");
            var particle = scoreButtonHitParticleConfig.prefab;
            if (particle != null)
            {
                var screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, scoreText.rectTransform.position);
                var go = Instantiate(particle);
                ScreenSpaceManager.Instance.MoveTo(go.transform, screenPos);
                var ps = go.GetComponentInChildren<ParticleSystem>();
                if (ps != null)
                {
                    // Removes the burst once its particle system's main duration has passed.
                    Destroy(go, ps.main.duration);
                }
            }
        }

        /// <summary>
        /// Flies coin orbs from the earned-coin icon to the total-coin icon, one every 0.1 s. Each
        /// orb takes 1 s. SpawningEndOrb then updates the total label and plays an end burst.
        /// </summary>
        private IEnumerator SpawningCoinOrbs(int amount, float delay = 5.0f)
        {
            if (amount > 0)
            {
                // wait for scorebutton particle
                yield return new WaitForSeconds(delay);

                Vector3 fromScreenSpace = RectTransformUtility.WorldToScreenPoint(Camera.main, earnedCoinIcon.rectTransform.position);
                Vector3 toScreenSpace = RectTransformUtility.WorldToScreenPoint(Camera.main, totalCoinIcon.rectTransform.position);

                var startTotal = UserDataManager.Instance.Coin - amount;
                var endTotal = UserDataManager.Instance.Coin;

                // Ten coins or fewer give one orb per coin. More coins give the floor of
                // log10(amount) times 10 orbs. For example, 250 coins give 2 × 10 = 20 orbs and
                // 1000 coins give 30.
                var spawnCount = amount > 10 ? (int)Mathf.Log10(amount) * 10 : amount;
                for (int i = 0; i < spawnCount; i++)
                {
                    yield return new WaitForSeconds (0.1f);
                    var go = Instantiate(coinOrbParticleConfig.prefab);
                    var duration = 1.0f;
                    ScreenSpaceManager.Instance.MoveTowards(go.transform, fromScreenSpace, toScreenSpace, 15.0f, duration);
                    Destroy(go, duration);
                    // The running total shown when each orb lands, interpolated from startTotal
                    // toward endTotal. It never quite reaches endTotal, so the real total is written
                    // once more after the loop.
                    var earned = (int)Mathf.Lerp(startTotal, endTotal, (float)i / spawnCount);
                    StartCoroutine(SpawningEndOrb(duration, toScreenSpace, earned));
                }

                yield return new WaitForSeconds(1.0f);
                totalCoinText.text = UserDataManager.Instance.Coin.ToString();
            }
        }

        /// <summary>
        /// Waits out the orb's flight, then shows that orb's interpolated total and spawns the
        /// landing effect at the target.
        /// </summary>
        private IEnumerator SpawningEndOrb(float delay, Vector3 toScreenSpace, int amount)
        {
            yield return new WaitForSeconds(delay);
            totalCoinText.text = amount.ToString();
            var go = Instantiate(coinOrbParticleConfig.endPrefab);
            ScreenSpaceManager.Instance.MoveTo(go.transform, toScreenSpace);
            var ps = go.GetComponentInChildren<ParticleSystem>();
            if (ps != null)
            {
                Destroy(go, ps.duration);
            }
        }

        /// <summary>
        /// Used only after the tutorial payout outside tournament mode.
        /// </summary>
        private IEnumerator WaitToGoToMainScreenAfterTutorial(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            Exit();
            MainScreen.Load();
        }

        #endregion

        #region Input Methods

        public void OnRetryClick()
        {
            MasterAudio.PlaySoundAndForget("ui_buttonclick");

            // During first-tournament recording, the chosen action is stored once under
            // Game_Result_Screen. Otherwise the first-play end event is sent only when the
            // tutorial is done. The Shop and Main Menu handlers below follow the same pattern with
            // their own action values.
            if (TournamentManager.IsTournamentMode && TournamentManager.WillTournamentEndRecordData == 0) // Analytics first play key reference sheet
            {
                if (!TournamentManager.tournamentGameEndDatas.ContainsKey("Game_Result_Screen"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("Game_Result_Screen", PayoutScreenActions.Play_Again.ToString());
                }
            }
            else
            {
                if (TutorialManager.IsTutorialDone) //Analytics first play
                {
                    AnalyticsData.SendFirstPlayEndDataAnalytics("Select_Play_Again");
                }
            }

            Exit();
            // Exit runs first so the outro and interstitial start before the next screen loads.
            BoosterScreen.Load();
        }

        public void OnShopClick()
        {
            MasterAudio.PlaySoundAndForget("ui_buttonclick");

            if (TournamentManager.IsTournamentMode &&  TournamentManager.WillTournamentEndRecordData == 0) // Analytics first play key reference sheet
            {
                if (!TournamentManager.tournamentGameEndDatas.ContainsKey("Game_Result_Screen"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("Game_Result_Screen", PayoutScreenActions.Shop.ToString());
                }
            }
            else
            {
                if (TutorialManager.IsTutorialDone) //Analytics first play
                {
                    AnalyticsData.SendFirstPlayEndDataAnalytics("Select_Shop");
                }
            }
            Exit();
            // An empty key opens the shop without a specific section, unlike the coin-bundle
            // shortcut set up in Awake.
            ShopScreen.Load("");
        }

        public void OnMainMenuClick()
        {
            MasterAudio.PlaySoundAndForget("ui_buttonclick");

            if(TournamentManager.IsTournamentMode && TournamentManager.WillTournamentEndRecordData == 0) // Analytics first play key reference sheet
            {
                if (!TournamentManager.tournamentGameEndDatas.ContainsKey("Game_Result_Screen"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("Game_Result_Screen", PayoutScreenActions.Home.ToString());
                }
            }
            else
            {
                if (TutorialManager.IsTutorialDone) //Analytics first play
                {
                    AnalyticsData.SendFirstPlayEndDataAnalytics("Select_MainMenu");
                }
            }
            
            Exit();
            MainScreen.Load();
        }

        [System.Serializable]
        public class PayoutPanelButtons
        {
            public Button shopButton;
            public Button mainMenuButton;
            public Button playButton;
            public Button competeButton;
            public Button doubleCoins;

            /// <summary>
            /// willEnable drives shop, main menu and double coins. Play shows only outside
            /// tournament mode and Compete only inside it. For example, (true, true) shows shop,
            /// menu, compete and double coins and hides play.
            /// </summary>
            public void WillEnableButtons(bool willEnable, bool isTournamentMode)
                {
                    shopButton.gameObject.SetActive(willEnable);
                    mainMenuButton.gameObject.SetActive(willEnable);
                    playButton.gameObject.SetActive(willEnable && !isTournamentMode);
                    competeButton.gameObject.SetActive(willEnable && isTournamentMode);
                    doubleCoins.gameObject.SetActive(willEnable);
                }
        }
        

        /// <summary>
        /// Ends the screen. It logs the tournament end data once and sets the record flag to 1 so
        /// the data is not logged again. It then turns off the raycaster so no button can be
        /// pressed during the outro, triggers the outro and shows an interstitial.
        /// </summary>
        private void Exit()
        {
            bheemAnimator.SetTrigger("Jump");
            if (TournamentManager.IsTournamentFirstTime == 1 && TournamentManager.WillTournamentEndRecordData == 0) // Analytics first play key reference sheet
            {
                FlurryAnalytics.Instance.LogEventWithParameters(ParameterName.First_Play_Tournament_End.ToString(), TournamentManager.tournamentGameEndDatas);
                TournamentManager.WillTournamentEndRecordData = 1;
            }

            GetComponentInChildren<GraphicRaycaster>().enabled = false;
            GetComponent<Animator>().SetTrigger("TransitionOut");

            AppnextManager.Instance.ShowInterstitial(null);
        }

        /// <summary>
        /// Does nothing while the tutorial payout flag is unset. Otherwise it plays a click and
        /// shows a rewarded ad that calls ShowAdsCompleted when finished.
        /// </summary>
        public void OnDoubleCoinClick()
        {
            if (!TutorialManager.IsTutorialPayoutDone)
                return;

            MasterAudio.PlaySoundAndForget("ui_buttonclick");
            
            IronSourceManager.Instance.ShowRewardedAds(ShowAdsCompleted, null);
        }

        private void ShowAdsCompleted()
        {
            // Hiding the button first allows only one doubling per payout.
            doubleCoinButton.SetActive(false);

            var doubledCoinMessage = new Dictionary<string, string>
		                { { "[coins]", gameResultData.coin.amount.ToString() } };

            // Both popup callbacks credit the earned amount a second time and replay the orbs with
            // no delay, so either way of closing the popup grants the reward.
            GenericPopupManager.Instance.Show("doublecoin", () =>
            {
                UserDataManager.Instance.Coin += gameResultData.coin.amount;
                StartCoroutine(SpawningCoinOrbs(gameResultData.coin.amount, 0.0f));
            }, doubledCoinMessage, () =>
            {
                UserDataManager.Instance.Coin += gameResultData.coin.amount;
                StartCoroutine(SpawningCoinOrbs(gameResultData.coin.amount, 0.0f));
            }, showCoin: false);
        }

		#endregion
		/// <summary>
		/// Exit runs before the flag changes, so its first-tournament check sees the old value. The
		/// first visit opens the tournament screen and sets the flag to 1. Later visits go straight
		/// to the booster screen.
		/// </summary>
		public void GoToTournamentScene ()
		{
			Exit ();
            if (TournamentManager.IsTournamentFirstTime == 0)
            {
                TournamentScreen.Load();
                TournamentManager.IsTournamentFirstTime = 1;
            }
            else
            {
                BoosterScreen.Load();
            }
		}
    }
}
