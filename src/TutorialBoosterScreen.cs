using UI;
using UI.Abstract;
using UnityEngine;

/// <summary>
/// The booster screen's tutorial: step 0 has the player pick Full Power for free, step 1 points at
/// play, which stays off until then.
/// </summary>
public class TutorialBoosterScreen : Screen<TutorialBoosterScreen>
{
    public GameObject[] tutorialHolders;
    public GameObject nextTutorialButton;

    public int CurrentTutorialIndex { get; private set; } = -1;

    private void Start()
    {
        nextTutorialButton.SetActive(false);
        if (TutorialManager.IsTutorialDone)
        {
            return;
        }
        FriendBoosterController.Instance.TutorialConditions();
        CurrentTutorialIndex = 0;
        Show();
    }

    public void NextTutorial()
    {
        tutorialHolders[CurrentTutorialIndex].SetActive(false);
        CurrentTutorialIndex++;
        Show();
    }

    void Show()
    {
        tutorialHolders[CurrentTutorialIndex].SetActive(true);
        BoosterScreen.Instance.view.playButton.interactable = CurrentTutorialIndex > 0;
    }
}
