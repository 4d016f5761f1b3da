/*
 * Steps through the holders by index: StartTutorial sets it to 0, NextTutorial hides the current
 * holder and moves on, and each new index goes to TutorialManager.BeginStep, while passing the
 * last holder ends the tutorial.
 */
using UI.Abstract;
using UnityEngine;

/// <summary>
/// Shows the run's tutorial steps, one holder each; TutorialManager decides when a step appears.
/// </summary>
public class TutorialScreen : Screen<TutorialScreen>
{
    public GameObject[] tutorialHolders;
    public GameObject nextTutorialButton;

    /// <summary>
    /// -1 until the tutorial starts.
    /// </summary>
    public int CurrentTutorialIndex { get; private set; } = -1;

    /// <summary>
    /// Every holder and the next button start hidden, so only what a step later shows appears.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < tutorialHolders.Length; i++)
        {
            tutorialHolders[i].SetActive(false);
        }
        nextTutorialButton.SetActive(false);
    }

    public void StartTutorial()
    {
        if (TutorialManager.IsTutorialDone)
        {
            return;
        }
        CurrentTutorialIndex = 0;
        Manager<TutorialManager>.Instance.BeginStep(CurrentTutorialIndex);
    }

    public void NextTutorial()
    {
        HideCurrentTutorial(CurrentTutorialIndex);
        CurrentTutorialIndex++;
        // An index equal to the holder count is past the end, so the next button is hidden and
        // FinishTutorial runs instead of another step.
        if (CurrentTutorialIndex >= tutorialHolders.Length)
        {
            nextTutorialButton.SetActive(false);
            Manager<TutorialManager>.Instance.FinishTutorial();
            return;
        }
        Manager<TutorialManager>.Instance.BeginStep(CurrentTutorialIndex);
    }

    public void ShowTutorial(int index)
    {
        tutorialHolders[index].SetActive(true);
    }

    public void HideCurrentTutorial(int index)
    {
        tutorialHolders[index].SetActive(false);
    }
}
