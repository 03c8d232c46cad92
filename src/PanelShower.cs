/*
 * Toggles a set of buff objects on and off and swaps the button's English and Russian labels to
 * match.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelShower : MonoBehaviour
{
    public GameObject[] toShow;
    public bool showing = true;
    public GameObject butText;

    public void ShowHide()
    {
        // Starts true, so the first call hides the objects and the label changes to offer showing
        // them.
        showing = !showing;
        if (showing)
        {
            // Only the stored strings change here; LocalizationManager writes them to the visible
            // text on its next Update.
            butText.GetComponent<TextLocalizer>().eng = "Hide buffs";
            butText.GetComponent<TextLocalizer>().rus = "Спрятать бафы";
        }
        else
        {
            butText.GetComponent<TextLocalizer>().eng = "Show buffs";
            butText.GetComponent<TextLocalizer>().rus = "Показать бафы";
        }

        foreach (GameObject o in toShow)
        {
            o.SetActive(showing);
        }
    }
}
