/*
 * Shows one world as a button in one of five states. ChangeState saves the state and, for each
 * case, picks the background image, whether the cost is shown, and the texts from the assigned
 * SelectWorldConfig. EnableSingleWorldState makes the chosen image the Button's target graphic and
 * turns the other backgrounds off. NoKey reuses the unlockable image but hides the cost and shows
 * the locked title.
 */
using UnityEngine;
using UnityEngine.UI;
public enum WorldSelectButtonState
{
    Active,
    Selectable,
    Unlockable,
    NoKey,
    Disabled
}

public class WorldSelectButton : TALDEVIO.QGMonobehaviour
{
    public Image selectableWorld;
    public Image activeWorld;
    public Image unlockableWorld;
    public Image noKeyWorld;
    public Image disabledWorld;

    public Image costContainer;

    public Text titleText;
    public Text costText;

    public WorldSelectButtonState currentState;
    public SelectWorldConfig config;

    public void ChangeState(WorldSelectButtonState newState)
    {
        currentState = newState;
        switch (currentState)
        {
            case WorldSelectButtonState.Active:
                EnableSingleWorldState(activeWorld);
                costContainer.gameObject.SetActive(true);
                costText.text = "ACTIVE";
                titleText.text = config.title.ToUpper();
                break;
            case WorldSelectButtonState.Selectable:
                EnableSingleWorldState(selectableWorld);
                costContainer.gameObject.SetActive(true);
                costText.text = "SELECT";
                titleText.text = config.title.ToUpper();
                break;
            case WorldSelectButtonState.Unlockable:
                EnableSingleWorldState(unlockableWorld);
                costContainer.gameObject.SetActive(true);
                // Unlockable shows the numeric price; for example, a costToUnlock of 500 shows
                // "500".
                costText.text = config.costToUnlock.ToString();
                titleText.text = config.title.ToUpper();
                break;
            case WorldSelectButtonState.NoKey:
                EnableSingleWorldState(unlockableWorld);
                costContainer.gameObject.SetActive(false);
                costText.text = string.Empty;
                titleText.text = config.lockedTitle.ToUpper();
                break;
            case WorldSelectButtonState.Disabled:
                EnableSingleWorldState(disabledWorld);
                costContainer.gameObject.SetActive(false);
                costText.text = string.Empty;
                titleText.text = string.Empty;
                break;
        }
    }

    void EnableSingleWorldState(Image worldStateImage)
    {
        // Points the Button's transition effects at the visible image.
        GetComponent<Button>().targetGraphic = worldStateImage;
        worldStateImage.gameObject.SetActive(true);
        
        // Comparing by reference keeps the chosen image on while each of the other four listed
        // images is switched off.
        if (selectableWorld != worldStateImage)
        {
            selectableWorld.gameObject.SetActive(false);
        }

        if (activeWorld != worldStateImage)
        {
            activeWorld.gameObject.SetActive(false);
        }

        if (unlockableWorld != worldStateImage)
        {
            unlockableWorld.gameObject.SetActive(false);
        }

        if (disabledWorld != worldStateImage)
        {
            disabledWorld.gameObject.SetActive(false);
        }
    }
}
