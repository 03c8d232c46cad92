/*
 * Runs a shop screen where buff purchases spend PlayerData.instance.Currency on the move speed,
 * teleport, cell removal, resurrection and level skip counters, while coin-pack buttons forward to
 * IAPController. A successful purchase increments a counter, deducts the cost, saves, and
 * refreshes every label through ShowAtUI, which saves again. Fixed prices come from the cost
 * fields. The speed price is recomputed from the number of speed buffs already owned. When the
 * balance is too low, the LackOfMoneyShower on lackOfMoneyPanel is shown instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyController : MonoBehaviour
{
    /// <summary>
    /// Recomputed by CalculateSpeed before every speed purchase, so any serialized value here is
    /// overwritten before it is used.
    /// </summary>
    public int speedCost = 0;
    public Text skipCostText;
    public Text speedCostText;
    public Text tpCostText;
    public Text deleteCostText;
    public Text respawnCostText;
    public Text currentMs;
    public Text tps;
    public Text deletes;
    public Text respawns;
    public Text skips;
    public Text currency;

    public GameObject lackOfMoneyPanel;

    /// <summary>
    /// These initializers are only defaults: as serialized public fields, values set on the
    /// component in the scene replace them.
    /// </summary>
    public int respawnCost = PlayerData.RESSURECTION_PRICE;
    public int tpCost = PlayerData.TP_PRICE;
    public int deleteCost = PlayerData.CELL_REMOVE_PRICE;
    public int skipCost = 30;

    /// <summary>
    /// Fills the fixed price labels once. Each label is optional, and unassigned ones are skipped.
    /// </summary>
    private void Awake()
    {
        if (tpCostText)
        {
            tpCostText.text = tpCost.ToString();
        }

        if (deleteCostText)
        {
            deleteCostText.text = deleteCost.ToString();
        }

        if (respawnCostText)
        {
            respawnCostText.text = respawnCost.ToString();
        }

        if (skipCostText)
        {
            skipCostText.text = skipCost.ToString();
        }

        ShowAtUI();
        
    }

    public void ShowAtUI()
    {
        // Unlike the other labels, currency is not null-checked, so every screen using this
        // component must assign it.
        currency.text = PlayerData.instance.Currency.ToString();

        if (currentMs)
        {
            Debug.Log(PlayerData.instance.moveSpeedBuffsAmount);
            currentMs.text = PlayerData.instance.moveSpeedBuffsAmount.ToString();
        }

        if (tps)
        {
            tps.text = PlayerData.instance.teleportBuffsAmount.ToString();
        }

        if (deletes)
        {
            deletes.text = PlayerData.instance.destroyCellBuffsAmount.ToString();
        }

        if (respawns)
        {
            respawns.text = PlayerData.instance.ressurectionBuffsAmount.ToString();
        }

        if (skips)
        {
            skips.text = PlayerData.instance.levelSkips.ToString();
        }

        // CalculateSpeed writes speedCostText without a check, so a screen that assigns currentMs
        // also needs speedCostText.
        if (currentMs)
        {
            CalculateSpeed();
        }

        // Persists on every refresh, including the one made from Awake.
        PlayerData.instance.SaveToCloudAndDevice();
    }

    public void CalculateSpeed()
    {
        // The price is 5 per speed buff owned: with 21 owned it is 105, which also shrinks the
        // label font to 25. With none owned the price is 0, so the first buy succeeds at any
        // balance.
        speedCost = PlayerData.instance.moveSpeedBuffsAmount * 5;
        if (speedCost > 100)
        {
            speedCostText.fontSize = 25;
        }
        speedCostText.text = speedCost.ToString();
    }


    public void BuySpeed()
    {
        // The price is read before the increment: with 3 owned the player pays 15, the count
        // becomes 4, and the refreshed label shows 20.
        CalculateSpeed();
        
        if (PlayerData.instance.Currency >= speedCost)
        {
            PlayerData.instance.moveSpeedBuffsAmount++;
            PlayerData.instance.Currency -= speedCost;
            PlayerData.instance.SaveToCloudAndDevice();
            ShowAtUI();
        }
        else
        {
            ShowLackOfFunds();
        }
    }
    public void BuyCellDelete()
    {
        // The check uses >=, so an exact balance still buys and leaves 0.
        if (PlayerData.instance.Currency >= deleteCost)
        {
            PlayerData.instance.destroyCellBuffsAmount++;
            PlayerData.instance.Currency -= deleteCost;
            PlayerData.instance.SaveToCloudAndDevice();
            ShowAtUI();
        }
        else
        {
            ShowLackOfFunds();
        }
    }
    public void BuyTP()
    {
        if (PlayerData.instance.Currency >= tpCost)
        {
            PlayerData.instance.teleportBuffsAmount++;
            PlayerData.instance.Currency -= tpCost;
            PlayerData.instance.SaveToCloudAndDevice();
            ShowAtUI();
        }
        else
        {
            ShowLackOfFunds();
        }
    }
    public void BuyRespawn()
    {
        if (PlayerData.instance.Currency >= respawnCost)
        {
            PlayerData.instance.ressurectionBuffsAmount++;
            PlayerData.instance.Currency -= respawnCost;
            PlayerData.instance.SaveToCloudAndDevice();
            ShowAtUI();
        }
        else
        {
            ShowLackOfFunds();
        }
    }
    public void BuySkip()
    {
        if (PlayerData.instance.Currency >= skipCost)
        {
            PlayerData.instance.levelSkips++;
            PlayerData.instance.Currency -= skipCost;
            PlayerData.instance.SaveToCloudAndDevice();
            ShowAtUI();
        }
        else
        {
            ShowLackOfFunds();
        }
    }
    private void ShowLackOfFunds()
    {
        // Requires lackOfMoneyPanel to carry a LackOfMoneyShower component.
        lackOfMoneyPanel.GetComponent<LackOfMoneyShower>().ShowLackOfMoney();
    }

    public void Buy300()
    {
        // Looks up the IAPController on each click. Coins are only credited later, when the store
        // calls ProcessPurchase.
        FindObjectOfType<IAPController>().Buy300();
    }

    public void Buy700()
    {
        FindObjectOfType<IAPController>().Buy700();
    }

    public void Buy1100()
    {
        FindObjectOfType<IAPController>().Buy1100();
    }

    public void Buy2000()
    {
        FindObjectOfType<IAPController>().Buy2000();
    }

    public void VideoReward()
    {
        // With integer arguments Random.Range excludes the upper bound, so the reward is 5 to 15.
        // This method only passes the amount to AdsManager and does not credit it, so the refresh
        // right after may still show the old balance.
        int reward = Random.Range(5, 16);
        AdsManager.instance.ShowRewardedVideo("Currency", reward);
        ShowAtUI();
        PlayerData.instance.SaveToCloudAndDevice();
    }

    public void ShareOnFacebook()
    {
        // Credits 50 directly, with no condition checked in this method.
        PlayerData.instance.Currency += 50;
        ShowAtUI();
        PlayerData.instance.SaveToCloudAndDevice();
    }
}
