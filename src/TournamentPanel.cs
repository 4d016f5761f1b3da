/*
 * Drives the tournament leaderboard panel. ShowTournamentLeaderboard clones a hidden row template
 * into the scroll content for each leaderboard entry and fills in its rank, name, score and prize,
 * then shows the title, detail objects and buttons that Hide and ShowOverlayWarning switch off.
 * Awake saves the end-date label text and hides those controls, so the panel stays empty until
 * data arrives. PlayMatch either runs a version check and enters the tournament, or opens the name
 * panel; RegisterName assigns a name and then enters. Both paths set
 * TournamentManager.IsTournamentMode before calling BoosterScreen.Load.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using UI;
using UI.Abstract;

public class TournamentPanel : Screen<TournamentPanel>
{
    [SerializeField] protected GameObject tournamentScrollBG;
    [SerializeField] private GameObject tournamentPlayerDetailPanelPrefab;
    /// <summary>
    /// SetActiveTournamentDetails shows and hides these objects together, and it touches each
    /// entry, so every slot must be assigned.
    /// </summary>
    [SerializeField] private GameObject[] tournamentDetails;
    [SerializeField] protected GameObject overlayWarningGameObject;
    [SerializeField] protected GameObject overlayLoadingImage;
    public Animator tournamentPanelAnimator;
    [SerializeField] protected Transform tournamentScrollContent;
    public Button tournamentPlayButton;
    [SerializeField] private Button tournamentHomeButton;
    public Text tournamentTitle;
    [SerializeField] private Text tournamentEndDate;
    [SerializeField] protected GameObject enterPlayerNamePanel;
    [SerializeField] protected InputField enterNameInputField;
    /// <summary>
    /// Blocks repeated play taps. It is set before the version check starts and cleared again when
    /// that check fails.
    /// </summary>
    protected bool isPlayButtonClicked;
    protected bool isOpenTournamentButtonClicked;

    private ScrollItemStayAide scrollAide = new ScrollItemStayAide();
    /// <summary>
    /// The end-date label's text as authored in the scene, saved in Awake. Each refresh then writes
    /// this prefix plus the remaining time, instead of adding to the previous result.
    /// </summary>
    private string tournamentEndDateLabel;

    /// <summary>
    /// Static, so code can read it without an instance. ShowTournamentLeaderboard sets it from the
    /// current player's row, and it keeps its last value when no row is marked as the current
    /// player.
    /// </summary>
    public static bool PlayerHasPrize { get; set; }
    public bool IsTournamentDetected { get; set; }

    protected virtual void Awake()
    {
        // An Animator on this object replaces any Animator assigned in the inspector; without one,
        // the serialized reference is kept.
        if (GetComponent<Animator>())
        {
            tournamentPanelAnimator = GetComponent<Animator>();
        }
        isPlayButtonClicked = false;
        // Saved before anything rewrites the label. It stays null when no end-date Text is
        // assigned.
        tournamentEndDateLabel = tournamentEndDate ? tournamentEndDate.text : null;
        // Title, details and buttons start hidden until leaderboard data is shown.
        Hide();
    }

    void Start() 
    {
        // Plays the entry animation only when no MainScreen instance exists; otherwise the Stay
        // trigger keeps the panel where it is.
        if(!MainScreen.Instance)
            tournamentPanelAnimator.SetTrigger("TransitionIn");
        else
            tournamentPanelAnimator.SetTrigger("Stay");
        // The row template stays inactive. Each clone is activated only after it is filled, so the
        // template itself never shows as a row.
        tournamentPlayerDetailPanelPrefab.SetActive (false);
    }

    public virtual void ShowTournamentLeaderboard(LeaderboardItemWithPrize[] leaderboards)
    {
        overlayWarningGameObject.SetActive(false);

        // The scroll view is hidden while rows are built and shown again at the end. Passing true
        // lets the lookup find it even when it is already inactive.
        scrollAide.Refresh(this);
        GetComponentInChildren<ScrollRect>(true).gameObject.SetActive(false);

        if (leaderboards != null) {

            for (int i = 0; i < leaderboards.Length; i++) {
                // Each entry gets a clone under the scroll content. Rows from earlier calls are
                // not removed here; ClearScrollView is what destroys the active children.
                GameObject tournPlayerDetailPanelInstance = Instantiate (tournamentPlayerDetailPanelPrefab, tournamentScrollContent);
                
                // The row layout is read by position: the first child of child 0 holds the rank,
                // child 2 the name, child 3 the score, and child 1 the prize widgets.
                Text rank = tournPlayerDetailPanelInstance.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                Text playerName = tournPlayerDetailPanelInstance.transform.GetChild(2).GetComponentInChildren<Text>(true);
                Text score = tournPlayerDetailPanelInstance.transform.GetChild(3).GetComponentInChildren<Text>(true);

                // A rank of zero or below shows a dash. For example, rank 0 shows "-" and rank 3
                // shows "3".
                rank.text = leaderboards [i].rank > 0 ? leaderboards [i].rank.ToString () : "-";
                playerName.text = leaderboards [i].playerName;
                score.text = leaderboards[i].score.ToString();
                // Prize widgets are updated only when the prize slot has at least two children.
                // Icon and amount are shown only for entries with a prize, but the amount text is
                // written either way.
                if (tournPlayerDetailPanelInstance.transform.GetChild(1).childCount > 1)
                {
                    tournPlayerDetailPanelInstance.transform.GetChild(1).GetChild(0).gameObject.SetActive(leaderboards[i].HasPrize);
                    tournPlayerDetailPanelInstance.transform.GetChild(1).GetChild(1).gameObject.SetActive(leaderboards[i].HasPrize);
                    tournPlayerDetailPanelInstance.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = leaderboards[i].DisplayPrizeInfo.GetAmount().ToString();
                }

                var isCurrentPlayer = leaderboards [i].isCurrentPlayer;
                // For the current player's row, the background Image is enabled, the prize state
                // is recorded, and the row and its index are passed to scrollAide.
                if (isCurrentPlayer)
                {
                    tournPlayerDetailPanelInstance.GetComponent<Image>().enabled = true;
                    PlayerHasPrize = leaderboards[i].HasPrize;
                    scrollAide.Setup(this, i, tournPlayerDetailPanelInstance, tournamentScrollContent);
                }
                tournPlayerDetailPanelInstance.SetActive (true);
            }
        }

        GetComponentInChildren<ScrollRect>(true).gameObject.SetActive(true);

        // Uses the fixed fallback title when the match details carry no title; a given title is
        // shown in upper case.
        tournamentTitle.text = TournamentManager.CurrentMatch.tournamentDetails.title.HasValue() ? TournamentManager.CurrentMatch.tournamentDetails.title.ToUpper() : "WEEKLY LEADERBOARD TOURNAMENT";
        if(tournamentEndDate)
            tournamentEndDate.text = tournamentEndDateLabel + TournamentManager.CurrentMatch.tournamentDetails.DateEnd.ToTimeRemaining();
        tournamentTitle.gameObject.SetActive(true);
        SetActiveTournamentDetails(true);
        if(tournamentHomeButton)
        {
            tournamentHomeButton.interactable = true;
            tournamentHomeButton.gameObject.SetActive(true);
        }
        tournamentPlayButton.interactable = true;
        tournamentPlayButton.gameObject.SetActive(true);
    }

    public void SetMatchDetails(GetMatchDetailsResponse matchDetails)
    {
        // Converts the response to CachedMatchDetails by a JSON round trip. It replaces the shared
        // current match, which ShowTournamentLeaderboard reads for its title and end date.
        TournamentManager.CurrentMatch = JsonUtility.FromJson<CachedMatchDetails>(matchDetails.ToJson());
    }

    /// <summary>
    /// Hide this panel.
    /// </summary>
    public void Hide()
    {
        // Undoes the last steps of ShowTournamentLeaderboard. The home button is optional and
        // skipped when unassigned; the play button must be assigned.
        tournamentTitle.gameObject.SetActive(false);
        SetActiveTournamentDetails(false);
        if(tournamentHomeButton)
        {
            tournamentHomeButton.interactable = false;
            tournamentHomeButton.gameObject.SetActive(false);
        }
        tournamentPlayButton.interactable = false;
        tournamentPlayButton.gameObject.SetActive(false);
    }

    public void SetActiveTournamentDetails(bool isActive)
    {
        for (int i = 0; i < tournamentDetails.Length; i++)
        {
            tournamentDetails[i].gameObject.SetActive(isActive);
        }
    }

    public void BackToMainScreen()
    {
        TournamentScreen.Instance.OnBackClick();
    }

    public void PlayMatch()
    {
        MasterAudio.PlaySoundAndForget("ui_buttonclick");

        // Entering needs both a stored player name and a registered account; otherwise the
        // name-entry panel opens instead.
        if (Singleton<ATNetwork>.Instance.credential.PlayerName.HasValue() && Singleton<ATNetwork>.Instance.IsRegistered)
        {
            LoadingPanel.Instance.ShowLoading("ENTERING TOURNAMENT...");
            // Repeat taps return here, so only the first tap starts a version check.
            if (isPlayButtonClicked)
            {
                return;
            }
            isPlayButtonClicked = true;
            // The callback runs only when the version is valid. It sends analytics, turns on
            // tournament mode and loads the booster scene, whose Awake reads that flag to choose
            // its buttons.
            ValidateVersion(delegate
            {
                //Analytics Data for First Main Screen
                AnalyticsData.SendFirstMainMenuScreenDataAnalytics("Play_Online");

                TournamentManager.IsTournamentMode = true;
                BoosterScreen.Load();
            });
        }
        else
        {
            enterPlayerNamePanel.SetActive(true);
        }
    }

    protected void RegisterName()
    {
        MasterAudio.PlaySoundAndForget("ui_buttonclick");

        // Names that are empty or only whitespace are rejected before AssignPlayerName is called.
        if (IsValidName(enterNameInputField.text))
        {
            LoadingPanel.Instance.ShowLoading("ENTERING TOURNAMENT NAME...");
            // The name is sent trimmed; a null result in the callback means the assignment failed.
            ATSampleFlowHelper.AssignPlayerName(enterNameInputField.text.Trim(), delegate (string newName)
            {
                if (newName != null)
                {
                    LoadingPanel.Instance.HideLoading();
                    enterPlayerNamePanel.SetActive(false);
                    // Two of the callbacks given to this popup run the same entry steps, so either
                    // one leads into the tournament.
                    Singleton<GenericPopupManager>.Instance.Show(new PopupMessage(string.Empty, "PLAY MORE TO TOP THE LEADERBOARD AND WIN COINS",
                        "OK", null, false, "CANCEL"),
                        delegate
                        {
                            //Analytics Data for First Main Screen
                            AnalyticsData.SendFirstMainMenuScreenDataAnalytics("Play_Online");
                            LoadingPanel.Instance.ShowLoading("ENTERING TOURNAMENT...");

                            TournamentManager.IsTournamentMode = true;
                            BoosterScreen.Load();
                        }, null, delegate
                        {
                            //Analytics Data for First Main Screen
                            AnalyticsData.SendFirstMainMenuScreenDataAnalytics("Play_Online");
                            LoadingPanel.Instance.ShowLoading("ENTERING TOURNAMENT...");

                            TournamentManager.IsTournamentMode = true;
                            BoosterScreen.Load();
                        }, false, false);
                }
                else
                {
                    LoadingPanel.Instance.HideLoading();
                    Singleton<GenericPopupManager>.Instance.Show(new PopupMessage(string.Empty, "PLEASE ENTER VALID NAME",
                      "OK", null, false, "CANCEL"), null, null, null, false, false);
                }
            });
        }
        else
        {
            Singleton<GenericPopupManager>.Instance.Show(new PopupMessage(string.Empty, "PLEASE ENTER VALID NAME",
                "OK", null, false, "CANCEL"), null, null, null, false, false);
        }
    }

    bool IsValidName(string name)
    {
        // Both checks are needed, because a string of spaces has a value but trims to nothing. For
        // example, "  " fails and " ab " passes.
        return (name.HasValue() && name.Trim().HasValue());
    }

    protected void CloseEnterNamePanel()
    {
        MasterAudio.PlaySoundAndForget("ui_buttonclick");

        enterPlayerNamePanel.SetActive(false);
    }

    protected void ValidateVersion(System.Action onComplete)
    {
        // The result arrives through a callback. On failure, both click flags are cleared so the
        // player can tap again, the loading overlay is hidden, and the popup's callback opens the
        // download page.
        Singleton<VersionChecker>.Instance.IsValidVersion((bool isValidVersion) =>
        {
            if (isValidVersion)
            {
                onComplete();
            }
            else
            {
                isOpenTournamentButtonClicked = false;
                isPlayButtonClicked = false;
                LoadingPanel.Instance.HideLoading();
                Singleton<GenericPopupManager>.Instance.Show(new PopupMessage(string.Empty, "You need to update this game to play further",
                        "OK", null, false, "CANCEL"),
                        delegate
                        {
                            Singleton<VersionChecker>.Instance.OpenDownloadPage();
                        }, null, null, false, false);
            }
        });
    }

    protected void ClearScrollView()
    {
        // Only active children are destroyed, so the inactive row template stays. Unity's Destroy
        // takes effect at the end of the frame, so the child indices stay valid during this loop.
        for (int i = 0; i < tournamentScrollContent.childCount; i++)
        {
            if (tournamentScrollContent.GetChild(i).gameObject.activeInHierarchy)
            {
                GameObject.Destroy(tournamentScrollContent.GetChild(i).gameObject);
            }
        }
    }


    public virtual void ShowOverlayWarning(string overlayText, bool showLoadingImage= false)
    {
        overlayWarningGameObject.SetActive(true);
        // Writes the upper-cased text into the first Text under the overlay, turns the spinner on
        // or off, and then hides the leaderboard controls through Hide.
        overlayWarningGameObject.transform.GetComponentInChildren<Text>().text = overlayText.ToUpper();
        overlayLoadingImage.SetActive(showLoadingImage);
        Hide();
    }

    public void Exit()
    {
        // The exit animation plays only when a tournament was detected; otherwise the panel is
        // left as it is.
        if(!IsTournamentDetected)
        {
            return;
        }
        tournamentPanelAnimator.SetTrigger("TransitionOut"); 
    }

}
