/*
 * Switches between the coins, buffs and skins shop panels. Click compares the pressed button with
 * the three button references, shows the matching panel and hides the other two. The coins panel
 * is shown on Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShopNavigation : MonoBehaviour
{
    public GameObject coinsButton;
    public GameObject buffsButton;
    public GameObject skinsButton;

    public GameObject coinsPanel;
    public GameObject buffsPanel;
    public GameObject skinsPanel;

    private void Awake()
    {
        ShowCoinsPanel();
    }

    /// <summary>
    /// A button that matches none of the three changes nothing; the checks are separate ifs rather
    /// than else-if.
    /// </summary>
    public void Click(GameObject button)
    {
        if (button == coinsButton)
        {
            ShowCoinsPanel();
        }
        if (button == buffsButton)
        {
            ShowBuffsPanel();
        }
        if (button == skinsButton)
        {
            ShowSkinsPanel();
        }
    }

    private void ShowCoinsPanel()
    {
        coinsPanel.SetActive(true);
        buffsPanel.SetActive(false);
        skinsPanel.SetActive(false);
    }

    private void ShowBuffsPanel()
    {
        coinsPanel.SetActive(false);
        buffsPanel.SetActive(true);
        skinsPanel.SetActive(false);
    }

    private void ShowSkinsPanel()
    {
        coinsPanel.SetActive(false);
        buffsPanel.SetActive(false);
        skinsPanel.SetActive(true);
    }
}
