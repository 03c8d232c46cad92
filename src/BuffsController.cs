/*
 * Runs the buff menu: spending resurrection, teleport and cell-removal charges, buying move-speed
 * boosts with currency, and buying gems, with all counts read from and written to
 * PlayerData.instance. Teleport and cell removal are modes kept as flags on the player's
 * PlayerMovement. Each button toggles its mode, pauses the game while the mode is on and shows its
 * panel, and the Accept methods perform the action. Each use of a buff adds a fixed amount to the
 * cheating value in gameplayVars. When a charge is missing, OfferAdd sends the player to an
 * AdsManager rewarded video, either after a confirmation panel or at once, depending on
 * PlayerData.instance.askForAds.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class BuffsController : MonoBehaviour
{
    static Dictionary<string, int> buffPrices = new Dictionary<string, int>()
    {
        {"ResurrectButton", PlayerData.RESSURECTION_PRICE },
        {"TpButton", PlayerData.TP_PRICE },
        {"CRButton", PlayerData.CELL_REMOVE_PRICE }
    };
    static Dictionary<string, int> buffGems = new Dictionary<string, int>()
    {
        {"ResGem", 3 },
        {"TpGem", 5 },
        {"CrGem", 4 }
    };

    public GameObject ressurectionPanel;

    public GameObject tpPanel;
    public GameObject cellRemovalPanel;

    public int moveSpeedCost;
    public Text msCostText;

    public Text tpsNumber;
    public Text crsNumber;

    public GameObject msAgreementPanel;

    public GameObject gemAddingAgreementPanel;

    public GameObject addOfferPanel;
    public Text addOfferText;
    public Button agreeAddButton;

    /// <summary>
    /// Recomputes the move-speed cost and re-reads the teleport and cell-removal counts. The accept
    /// methods and the ad panel's agree button call it so the labels follow PlayerData.
    /// </summary>
    public void UpdateUI()
    {
        CalculateSpeedCost();
        tpsNumber.text = PlayerData.instance.teleportBuffsAmount.ToString();
        crsNumber.text = PlayerData.instance.destroyCellBuffsAmount.ToString();
    }

    /// <summary>
    /// Maps a buff name to an AdsManager rewarded-video key. With askForAds on, the agree button is
    /// rebuilt instead of the video playing. RemoveAllListeners comes first so listeners from
    /// earlier offers do not stack, and on click the video, the panel hide and UpdateUI run in that
    /// order. An unknown buffName adds no video in either branch.
    /// </summary>
    void OfferAdd(string buffName, string offerText)
    {
        if (PlayerData.instance.askForAds)
        {
            addOfferPanel.SetActive(true);
            addOfferText.text = offerText;
            agreeAddButton.onClick.RemoveAllListeners();
            switch (buffName)
            {
                case "Ressurect":
                    agreeAddButton.onClick.AddListener(() => { AdsManager.instance.ShowRewardedVideo("Ressurection", 1); });
                    break;
                case "Teleport":
                    agreeAddButton.onClick.AddListener(() => { AdsManager.instance.ShowRewardedVideo("Teleport", 1); });
                    break;
                case "CellRemove":
                    agreeAddButton.onClick.AddListener(() => { AdsManager.instance.ShowRewardedVideo("CellRemoval", 1); });
                    break;
                case "AddGem":
                    agreeAddButton.onClick.AddListener(() => { AdsManager.instance.ShowRewardedVideo("Gems", 1); });
                    break;
            }
            agreeAddButton.onClick.AddListener(() => { addOfferPanel.SetActive(false); });
            agreeAddButton.onClick.AddListener(() => { UpdateUI(); });
        }
        else
        {
            switch (buffName)
            {
                case "Ressurect":
                    AdsManager.instance.ShowRewardedVideo("Ressurection", 1);
                    break;
                case "Teleport":
                    AdsManager.instance.ShowRewardedVideo("Teleport", 1);
                    break;
                case "CellRemove":
                    AdsManager.instance.ShowRewardedVideo("CellRemoval", 1);
                    break;
                case "AddGem":
                    AdsManager.instance.ShowRewardedVideo("Gems", 1);
                    break;
            }
        }
    }

    public void CloseAdd()
    {
        addOfferPanel.SetActive(false);
        // Declining the ad after a resurrection with no charges leaves health at zero or below, so
        // closing the offer then ends the game.
        if (FieldCeller.fieldInstance.gameplayVars.playerHealth <= 0)
            FieldCeller.fieldInstance.gameplayVars.GameLost();
    }

    public void OfferRessurection()
    {
        ressurectionPanel.SetActive(true);
        GameManager.instance.Pause(true);
    }
    /// <summary>
    /// tf is true for the yes button. One charge restores health to 50 and unpauses. With no
    /// charges left the ad offer is shown and the game stays paused. No ends the game, and the
    /// panel is hidden in every case.
    /// </summary>
    public void Ressurect(bool tf)
    {
        //yes/no buttons
        if (tf)
        {
            if (PlayerData.instance.ressurectionBuffsAmount > 0)
            {
                PlayerData.instance.ressurectionBuffsAmount--;
                FieldCeller.fieldInstance.gameplayVars.IncreaseCheating(25);
                Debug.Log("Here");
                FieldCeller.fieldInstance.gameplayVars.SetPlayerHealth(50f);
                GameManager.instance.Pause(false);
            }
            else
            {
                OfferAdd("Ressurect", "You have no ressurections left.\nWatch video and ressurect?");
            }
        }
        else
        {
            FieldCeller.fieldInstance.gameplayVars.GameLost();
        }
        ressurectionPanel.SetActive(false);
    }

    public void MSButton(bool tf)
    {
        if (!tf)
        {
            msAgreementPanel.SetActive(false);
            GameManager.instance.Pause(false);
            return;
        }
        // The confirmation opens only when currency covers the current cost; otherwise the press
        // does nothing.
        if (PlayerData.instance.Currency >= moveSpeedCost)
        {
            GameManager.instance.Pause(true);
            msAgreementPanel.SetActive(true);
        }
    }

    public void MSAcceptButton()
    {
        BuyMS();
        GameManager.instance.Pause(false);
        msAgreementPanel.SetActive(false);
    }

    public void CalculateSpeedCost()
    {
        // Cost grows linearly with the boosts already bought: 4 boosts cost 20, and 21 boosts cost
        // 105, which passes 100 and sets the label font to 25.
        moveSpeedCost = PlayerData.instance.moveSpeedBuffsAmount * 5;
        msCostText.text = moveSpeedCost.ToString();
        if(moveSpeedCost > 100)
        {
            msCostText.fontSize = 25;
        }
    }

    void BuyMS()
    {
        // Currency is checked again here. Example: with 4 boosts, a cost of 20 and currency 30,
        // this gives 5 boosts, currency 10 and a new cost of 25.
        if (PlayerData.instance.Currency >= moveSpeedCost)
        {
            PlayerData.instance.moveSpeedBuffsAmount++;
            PlayerData.instance.Currency -= moveSpeedCost;
            CalculateSpeedCost();
        }
    }

    public void TPButton()
    {
        // With no charges, the ad offer replaces the mode toggle.
        if(PlayerData.instance.teleportBuffsAmount <= 0)
        {
            OfferAdd("Teleport", "You have no teleportations left.\nWatch video and get one?");
            return;
        }
        // If cell-removal mode is on, CRButton is called first to toggle it off. Its
        // DeselectButton unpauses before this method pauses again.
        if (GameManager.instance.Player.GetComponent<PlayerMovement>().cellDestroyerPressed == true)
        {
            CRButton();
        }
        // A second press turns teleport mode off, hides the panel and clears both modes through
        // DeselectButton.
        GameManager.instance.Player.GetComponent<PlayerMovement>().teleportPressed = !GameManager.instance.Player.GetComponent<PlayerMovement>().teleportPressed;
        if (!GameManager.instance.Player.GetComponent<PlayerMovement>().teleportPressed)
        {
            tpPanel.SetActive(false);
            GameManager.instance.Pause(false);
            DeselectButton();
        }
        else
        {
            GameManager.instance.Pause(true);
            tpPanel.SetActive(true);
        }
    }
    public void AcceptTP()
    {
        if (PlayerData.instance.teleportBuffsAmount > 0)
        {
            // Teleports, adds 40 to cheating and refreshes the labels. The mode and the pause stay
            // on for further teleports until the count reaches zero.
            GameManager.instance.Player.GetComponent<PlayerMovement>().TPtoCell();
            FieldCeller.fieldInstance.gameplayVars.IncreaseCheating(40);
            UpdateUI();
            if (PlayerData.instance.teleportBuffsAmount == 0)
            {
                GameManager.instance.Pause(false);
                tpPanel.SetActive(false);
                GameManager.instance.Player.GetComponent<PlayerMovement>().teleportPressed = false;
            }
        }
    }

    public void CRButton()
    {
        if (PlayerData.instance.destroyCellBuffsAmount <= 0)
        {
            OfferAdd("CellRemove", "You have no cell removes left.\nWatch video and get one?");
            return;
        }
        // Mirrors TPButton: an active teleport mode is toggled off through TPButton before this
        // mode flips.
        if (GameManager.instance.Player.GetComponent<PlayerMovement>().teleportPressed == true)
        {
            TPButton();
        }
        GameManager.instance.Player.GetComponent<PlayerMovement>().cellDestroyerPressed = !GameManager.instance.Player.GetComponent<PlayerMovement>().cellDestroyerPressed;
        if (!GameManager.instance.Player.GetComponent<PlayerMovement>().cellDestroyerPressed)
        {
            GameManager.instance.Pause(false);
            cellRemovalPanel.SetActive(false);
            DeselectButton();
        }
        else
        {
            GameManager.instance.Pause(true);
            cellRemovalPanel.SetActive(true);
        }
    }
    public void AcceptCR()
    {
        if (PlayerData.instance.destroyCellBuffsAmount > 0)
        {
            // Follows the same steps as AcceptTP with a cheating increase of 30. The mode closes
            // itself once no removals remain.
            GameManager.instance.Player.GetComponent<PlayerMovement>().DestroyCell();
            FieldCeller.fieldInstance.gameplayVars.IncreaseCheating(30);
            UpdateUI();
            if (PlayerData.instance.destroyCellBuffsAmount == 0)
            {
                GameManager.instance.Pause(false);
                cellRemovalPanel.SetActive(false);
                GameManager.instance.Player.GetComponent<PlayerMovement>().cellDestroyerPressed = false;
            }
        }
    }
    /// <summary>
    /// Common exit for both modes: clears both flags, drops the selected cell, hides the acceptance
    /// panels and unpauses.
    /// </summary>
    public void DeselectButton()
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().teleportPressed = false;
        GameManager.instance.Player.GetComponent<PlayerMovement>().cellDestroyerPressed = false;
        GameManager.instance.Player.GetComponent<PlayerMovement>().DeselectCell();
        GameManager.instance.Player.GetComponent<PlayerMovement>().DisableBuffAcceptionPanels();
        GameManager.instance.Pause(false);
    }
    public void AddGemButton()
    {
        // Five currency is the threshold for opening the purchase confirmation; below it, the gem
        // ad is offered instead.
        if (PlayerData.instance.Currency >= 5)
        {
            GemAddingPanel(true);
        }
        else
        {
            OfferAdd("AddGem", "watch add and get 3 coins?");
        }
    }
    public void GemAddingPanel(bool tf)
    {
        gemAddingAgreementPanel.SetActive(tf);
    }
    /// <summary>
    /// Confirm action of the gem panel. The purchase itself is done by gameplayVars.BuyGems, and no
    /// currency check happens here because AddGemButton made it before the panel opened.
    /// </summary>
    public void BuyGems()
    {
        FieldCeller.fieldInstance.gameplayVars.IncreaseCheating(10);
        FieldCeller.fieldInstance.gameplayVars.BuyGems();
        GemAddingPanel(false);
    }
}
