/*
 * Runs the booster screen shown before a game. It shows either the normal play button or the
 * tournament compete button, based on TournamentManager.IsTournamentMode, and empties both
 * tournament data dictionaries each time it wakes. Play and compete both raise the lifetime
 * session count, exit the navigation panel and load gameplay; compete first waits for
 * TournamentManager.EnterTournament and logs first-play data once. Back, by button or Escape,
 * works only after the tutorial is done; it refunds each chosen friend booster's cost and returns
 * to the main screen.
 */
using System;
using DarkTonic.MasterAudio;
using TORVONO;
using UI;
using UI.Abstract;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BoosterScreen : Screen<BoosterScreen>
    {
        [Serializable]
        public class BoosterScreenView
        {
            public Button playButton;
            public Button competeButton;
        }

        public NavigationPanel navPanel;
        public BoosterScreenView view;

        static public void Load()
        {
            ScreenManager.Instance.Load("BoosterScene");
        }

        private void Awake()
        {
            // Exactly one of the two buttons is visible, based on the tournament flag.
            view.playButton.gameObject.SetActive(!TournamentManager.IsTournamentMode);
            view.competeButton.gameObject.SetActive(TournamentManager.IsTournamentMode);
            // Emptied on each wake, so the Add calls later in this screen start from empty
            // dictionaries.
            TournamentManager.tournamentGameStartDatas.Clear();
            TournamentManager.tournamentGameEndDatas.Clear();
        }

        void Update()
        {
            // Escape counts as back only when no popup is showing and no screen transition is
            // running.
            if (Input.GetKeyDown(KeyCode.Escape) && !GenericPopupManager.Instance.isShown && !ScreenManager.Instance.isTransitioning)
            {
                OnBackClick();
            }
        }

        public void OnPlayClick()
        {
            MasterAudio.PlaySoundAndForget("ui_buttonclick");

            UserDataManager.Instance.LifetimeSession = UserDataManager.Instance.LifetimeSession + 1;

            if (TutorialManager.IsTutorialDone)
            {
                //Analytics Data for First Play Game
                AnalyticsData.SendFirstPlayGameDataAnalytics();
            }

            navPanel.Exit();

            GameplayScreen.Load();
        }

        public void OnPlayTournamentClick()
        {
            MasterAudio.PlaySoundAndForget("ui_buttonclick");

            LoadingPanel.Instance.ShowLoading("ENTERING TOURNAMENT...");

            // The rest runs in the completion callback, so the session count rises only after
            // entry completes.
            TournamentManager.EnterTournament(() =>
            {
                UserDataManager.Instance.LifetimeSession = UserDataManager.Instance.LifetimeSession + 1;
                // The session number is added only in tournament mode, only while the end-data
                // flag is 0, and only when the key is not already present, so Add never sees the
                // same key twice.
                if (TournamentManager.IsTournamentMode && TournamentManager.WillTournamentEndRecordData == 0
                    && !TournamentManager.tournamentGameEndDatas.ContainsKey("Lifetime_Session_Number"))
                {
                    TournamentManager.tournamentGameEndDatas.Add("Lifetime_Session_Number",
                        UserDataManager.Instance.LifetimeSession.ToString());
                }

                //Analytics Data for First Play Tournament
                if (TournamentManager.WillTournamentGameRecordData == 0)
                {
                    FlurryAnalytics.Instance.LogEventWithParameters(ParameterName.First_Play_Tournament_Game.ToString(),
                        TournamentManager.tournamentGameStartDatas);
                    TournamentManager.WillTournamentGameRecordData = 1;
                }

                navPanel.Exit();

                GameplayScreen.Load();
            }, true);
        }

        public void OnBackClick()
        {
            // Back does nothing until the tutorial is complete.
            if (TutorialManager.IsTutorialDone == false)
            {
                return;
            }
            MasterAudio.PlaySoundAndForget("ui_buttonclick");

            navPanel.Exit();

            for (int i = 0; i < FriendBoosterManager.Instance.chosenFriendBoosters.Count; i++)
            {
                //do nothing if tutorial undone
                if (!TutorialManager.IsTutorialDone && TutorialBoosterScreen.Instance.CurrentTutorialIndex == 0)
                {
                    return;
                }

                var chosenFriend = FriendBoosterManager.Instance.chosenFriendBoosters[i];
                // Each chosen friend's cost goes back to the coin total. For example, two friends
                // costing 50 and 30 return 80 coins.
                UserDataManager.Instance.Coin += chosenFriend.friendCost;
            }

            MainScreen.Load();
        }
    }
}
