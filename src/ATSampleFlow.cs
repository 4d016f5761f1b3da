/*
 * Drives the tournament screen once the player is signed in: it shows a loading overlay, waits for
 * authentication, then optionally claims one unclaimed prize and grants its coins. It then picks
 * what to display through a chain of helper callbacks: a live match (with its leaderboard), else a
 * live tournament, else an upcoming tournament's countdown. Each branch also schedules local
 * notifications through NotificationTest. Most UI calls prefer TournamentPanelMainScreen when it
 * exists and fall back to TournamentPanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PopupMessage = GenericPopupManager.PopupMessage;
using UI.Abstract;
using UnityEngine;
using UnityEngine.UI;


public class ATSampleFlow : MonoBehaviour
{
    #region PRIVATE MEMBERS

    /// <summary>
    /// Static, so it outlives this component. After any instance's Start gets past authentication,
    /// later instances skip the prize lookup.
    /// </summary>
    static bool hasRequestedAwardedPrizes = false;

    /// <summary>
    /// Icon shown in the reward popups.
    /// </summary>
    [SerializeField]
    Sprite awardSprite;
    #endregion

    #region IMPLEMENTATION

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, which lets it pause at the WaitUntil below
    /// without blocking the frame.
    /// </summary>
    IEnumerator Start()
    {
        if (TournamentPanelMainScreen.Instance)
        {
            TournamentPanelMainScreen.Instance.ShowOverlayWarning("LOADING TOURNAMENT LEADERBOARD...", true);
        }
        else
        {
            TournamentPanel.Instance.ShowOverlayWarning("LOADING TOURNAMENT LEADERBOARD...", true);
        }

        // Checked once per frame. Every network lookup below needs an authenticated session, so
        // nothing proceeds until this is true.
        yield return new WaitUntil(() => ATNetwork.Instance.IsAuthenticated);

        // The prize check needs the main screen, because the coin reward is delivered through it.
        if (!hasRequestedAwardedPrizes && TournamentPanelMainScreen.Instance != null)
        {
            // The helper calls back with a prize to claim. ClaimPrize drops a null prize without
            // calling back, so the inner lambda runs only after a claim attempt.
            ATSampleFlowHelper.FindUnclaimedPrize((GetMatchDetailsResponse_AwardedPrize prize) =>
            {
                ClaimPrize(prize, 
                    ((GetMatchDetailsResponse_AwardedPrize claimedPrize) => {
                        // Null means the server claim failed, so no popup or coins.
                        if (claimedPrize == null)
                        {
                            return;
                        }

                        print("AWARD " + prize.prizeTitle.GetAmount());

                        // The same action is passed in two callback positions of Show, so the
                        // coins are granted through either of them. The screen is checked again
                        // because it may be gone by the time the popup closes.
                        Action onComplete = () => {
                            if (TournamentPanelMainScreen.Instance != null)
                            {
                                TournamentPanelMainScreen.Instance.ReceiveCoinReward(prize.prizeTitle.GetAmount());
                            }
                        };

                        GenericPopupManager.Instance.Show(
                            new PopupMessage("CONGRATULATIONS", "YOU HAVE WON\n" + prize.prizeTitle, "OK", awardSprite, false, "CANCEL"),
                            onComplete, null, onComplete, true);
                    }));
            });
        }

        // Set whether or not the prize branch ran, including when the main screen was missing.
        hasRequestedAwardedPrizes = true;

        // The branches run in priority order: a live match wins, then a live tournament, then an
        // upcoming one. Each later lookup starts only inside the previous callback.
        ATSampleFlowHelper.FindLiveMatch(
            (liveMatch, hasEnteredMatch) =>
            {
                if (liveMatch != null)
                {
                    ShowMatch(liveMatch, hasEnteredMatch);

                    // Picks one of two messages with roughly equal odds. Both use repeating
                    // notification id 1 with a 48-hour delay and a 48-hour interval.
                    if (UnityEngine.Random.value < 0.5)
                    {
                        //Super Bheem misses you, come and compete!
                        NotificationTest.Instance.Repeating(1, new System.TimeSpan(48, 0, 0), new System.TimeSpan(48, 0, 0), "Compete now!", "Super Bheem misses you, come and compete!", new Color32(255, 68, 68, 255));
                    }
                    else
                    {
                        //You are losing your rank! Compete and claim the rewards!
                        NotificationTest.Instance.Repeating(1, new System.TimeSpan(48, 0, 0), new System.TimeSpan(48, 0, 0), "Oh no!", "You are losing your rank! Compete and claim the rewards!", new Color32(255, 68, 68, 255));
                    }

                    // Returning here keeps the tournament lookups and the id 1 notification below
                    // from running.
                    return;
                }
                // Reached only when there is no live match.
                ATSampleFlowHelper.FindLiveTournament(tournament =>
                {
                    if (tournament != null)
                    {
                        // The welcome popup is shown at most once per device (see ShowIntroPopup),
                        // and only once a live tournament exists.
                        ShowIntroPopup();
                        ShowLiveTournament(tournament);

                        if (UnityEngine.Random.value < 0.5)
                        {
                            //Super Bheem misses you, come and compete!
                            NotificationTest.Instance.Repeating(1, new System.TimeSpan(48, 0, 0), new System.TimeSpan(48, 0, 0), "Compete now!", "Super Bheem misses you, come and compete!", new Color32(255, 68, 68, 255));
                        }
                        else
                        {
                            //You are losing your rank! Compete and claim the rewards!
                            NotificationTest.Instance.Repeating(1, new System.TimeSpan(48, 0, 0), new System.TimeSpan(48, 0, 0), "Oh no!", "You are losing your rank! Compete and claim the rewards!", new Color32(255, 68, 68, 255));
                        }
                    }
                    else
                    {
                        ATSampleFlowHelper.FindUpcomingTournament(upcomingTournament =>
                        {
                            if (upcomingTournament != null)
                            {
                                ShowUpcomingTournament(upcomingTournament);
                            }
                            else
                            {
                                // Nothing live or upcoming, so the main screen is told that no
                                // tournament was found.
                                if (TournamentPanelMainScreen.Instance)
                                    TournamentPanelMainScreen.Instance.IsTournamentDetected = false;
                            }
                        });
                    }

                    // Runs after either branch, so the live tournament case issues two id 1
                    // Repeating calls in a row, this one last.
                    if (UnityEngine.Random.value < 0.5)
                    {
                        //We need a hero! 
                        NotificationTest.Instance.Repeating(1, new System.TimeSpan(48, 0, 0), new System.TimeSpan(48, 0, 0), "We need a hero!", "Super Bheem is waiting for battle, Let's Start!", new Color32(255, 68, 68, 255));
                    }
                    else
                    {
                        //The Sky Dragon is waiting! 
                        NotificationTest.Instance.Repeating(1, new System.TimeSpan(48, 0, 0), new System.TimeSpan(48, 0, 0), "The Sky Dragon is waiting!", "Ready to ride The Sky Dragon again, come back!", new Color32(255, 68, 68, 255));
                    }
                });

            });
    }

    private void ShowIntroPopup()
    {
        // A stored 0 (or no key at all) means the popup has not been shown yet.
        if (PlayerPrefs.GetInt("TournamentPopup", 0) == 0)
        {
            GenericPopupManager.Instance.Show(
                new PopupMessage("WELCOME!", "YOU CAN NOW PLAY THE ULTIMATE SUPER BHEEM TOURNAMENT!", "OK", null, false, "CANCEL"),
                () => { }, null, null, false);
            // The flag is saved right after Show is called, not when the popup is dismissed.
            PlayerPrefs.SetInt("TournamentPopup", 1);
        }
    }

    /// <summary>
    /// Same popup as the real reward but with no prize title and an empty callback.
    /// </summary>
    private void TestRewardPopup()
    {
        GenericPopupManager.Instance.Show(
                new PopupMessage("CONGRATULATIONS", "YOU HAVE WON\n", "OK", awardSprite, false, "CANCEL"),
                () => { }, null, null, true);
    }

    /// <summary>
    /// Turns the helper's success flag into the prize on success, or null on failure.
    /// </summary>
    void ClaimPrize(GetMatchDetailsResponse_AwardedPrize prize, Action<GetMatchDetailsResponse_AwardedPrize> onComplete)
    {
        // Unity makes a destroyed MonoBehaviour compare equal to null. Without this check, a
        // callback arriving after the object is destroyed would touch dead UI.
        if (this == null)
        {
            return;
        }

        // A null prize returns without calling onComplete at all.
        if (prize == null)
        {
            return;
        }

        ATSampleFlowHelper.ClaimPrize(prize.awardedPrizeId, (isSuccess) =>
        {
            if (isSuccess)
            {
                onComplete(prize);
            }
            else
            {
                onComplete(null);
            }
        });
    }

    /// <summary>
    /// Shows a countdown to the next tournament and schedules a notification for its start time.
    /// </summary>
    void ShowUpcomingTournament(GetTournamentListResponse_Tournament tournament)
    {
        if (this == null)
        {
            return;
        }

        print("SHOW UPCOMING TOURNAMENT: " + tournament.ToJson());

        if (TournamentPanelMainScreen.Instance)
        {
            TournamentPanelMainScreen.Instance.IsTournamentDetected = true;

            if (TournamentPanelMainScreen.Instance.tournamentPanelAnimator)
            {
                TournamentPanelMainScreen.Instance.tournamentPanelAnimator.SetTrigger("TransitionIn2");
            }
            // The countdown text is computed once, when this method runs.
            TournamentPanelMainScreen.Instance.ShowOverlayWarning(string.Format("Super Bheem will be back in... {0}", tournament.DateStart.ToTimeRemaining()), false);
        }
        else
        {
            TournamentPanel.Instance.ShowOverlayWarning(string.Format("Super Bheem will be back in... {0}", tournament.DateStart.ToTimeRemaining()), false);
        }

        // The delay is the time left until the tournament starts.
        TimeSpan matchStartTime = tournament.DateStart - DateTime.Now;
        // Id 2 is shared with the tournament-end notification in ShowLeaderboard, so whichever is
        // scheduled last replaces the other.
        Singleton<NotificationTest>.Instance.OneTimeBigIcon(2, matchStartTime, "Tournament begins!", "Compete and ladder up in the leaderboard!", new Color32(255, 68, 68, 255));
    }

    /// <summary>
    /// Called with the live match. It fills in the match details, then asks for the leaderboard,
    /// which arrives later in ShowLeaderboard.
    /// </summary>
    void ShowMatch(GetMatchDetailsResponse match, bool hasEnteredMatch)
    {
        if (this == null)
        {
            return;
        }

        print("SHOW MATCH: " + match.ToJson());

        if (TournamentPanelMainScreen.Instance)
        {
            TournamentPanelMainScreen.Instance.IsTournamentDetected = true;

            if (TournamentPanelMainScreen.Instance.tournamentPanelAnimator)
            {
                TournamentPanelMainScreen.Instance.tournamentPanelAnimator.SetTrigger("TransitionIn2");
            }
        }

        // Always sets details on TournamentPanel, even when the main screen exists.
        TournamentPanel.Instance.SetMatchDetails(match);
        // Passes 50 to the helper along with ShowLeaderboard as the callback.
        ATSampleFlowHelper.RequestLeaderboardWithPrize(match, 50, ShowLeaderboard);

    }

    /// <summary>
    /// Stores the tournament in the helper's static field so other code can read it. Unlike the
    /// other Show methods, this one has no destroyed-object check.
    /// </summary>
    void ShowLiveTournament(GetTournamentListResponse_Tournament tournament)
    {
        ATSampleFlowHelper.liveTournament = tournament;

        if(Manager<AdditionalInfoPanel>.Instance)
            Manager<AdditionalInfoPanel>.Instance.ShowMiniAdditionalInfoPanel();

        if (TournamentPanelMainScreen.Instance)
        {
            if (TournamentPanelMainScreen.Instance.tournamentPanelAnimator)
            {
                TournamentPanelMainScreen.Instance.tournamentPanelAnimator.SetTrigger("TransitionIn2");
            }

            TournamentPanelMainScreen.Instance.IsTournamentDetected = true;
            // Hides the active tournament details and shows a clickable play button.
            TournamentPanelMainScreen.Instance.SetActiveTournamentDetails(false);
            TournamentPanelMainScreen.Instance.tournamentPlayButton.gameObject.SetActive(true);
            TournamentPanelMainScreen.Instance.tournamentPlayButton.interactable = true;
        }
    }

    /// <summary>
    /// Receives the leaderboard with prizes from RequestLeaderboardWithPrize. It displays the
    /// leaderboard and schedules a notification for when the current match's tournament ends.
    /// </summary>
    void ShowLeaderboard(LeaderboardItemWithPrize[] leaderboards)
    {
        if (this == null)
        {
            return;
        }

        print(" SHOW LEADERBOARDS " + leaderboards);

        if (TournamentPanelMainScreen.Instance)
        {
            // The leaderboard goes to only one panel, the main screen when it exists.
            TournamentPanelMainScreen.Instance.ShowTournamentLeaderboard(leaderboards);
        }
        else
        {
            TournamentPanel.Instance.ShowTournamentLeaderboard(leaderboards);
        }

        if (Manager<AdditionalInfoPanel>.Instance)
            Manager<AdditionalInfoPanel>.Instance.CloseMiniAdditionalInfo();

        //Tournament has ended - 
        TimeSpan matchEndTime = TournamentManager.CurrentMatch.tournamentDetails.DateEnd - DateTime.Now;
        // The notification delay is DateEnd minus now. For example, an end time three hours away
        // gives a three-hour delay. Only the body text depends on whether the player holds a
        // prize.
        if (TournamentPanel.PlayerHasPrize == true)
        {
            Singleton<NotificationTest>.Instance.OneTimeBigIcon(2, matchEndTime, "Tournament has ended!", "Congratulations! Claim your reward now!", new Color32(255, 68, 68, 255));
        }
        else
        {
            Singleton<NotificationTest>.Instance.OneTimeBigIcon(2, matchEndTime, "Tournament has ended!", "More exciting tournaments to come!", new Color32(255, 68, 68, 255));
        }

    }
    #endregion
}
