/*
 * Represents one buyable skin, identified by number. On Awake it shows the buy button or the
 * bought image depending on whether PlayerData lists that number. BuySkin spends currency, records
 * the skin, saves, and refreshes the UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class Skin : MonoBehaviour
{
    public int number;
    private bool bought;

    public GameObject buyButton;
    public GameObject boughtImage;

    void Awake()
    {
        if (PlayerData.instance.skinsAvialibleList.Contains(number))
        {
            bought = true;
        }
        if (bought)
        {
            buyButton.SetActive(false);
            boughtImage.SetActive(true);
        }
        else
        {
            buyButton.SetActive(true);
            boughtImage.SetActive(false);
        }
    }

    public void BuySkin(int cost)
    {
        if (PlayerData.instance.Currency >= cost)
        {
            PlayerData.instance.Currency -= cost;
            PlayerData.instance.skinsAvialibleList.Add(number);
            PlayerData.instance.SaveToCloudAndDevice();
            FindObjectOfType<BuyController>().ShowAtUI();
            // Running Awake again switches the buttons to the bought state.
            Awake();
        }
        else
        {
            FindObjectOfType<LackOfMoneyShower>().ShowLackOfMoney();
        }
    }
}
