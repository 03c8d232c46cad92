/*
 * Turns the wheel item under the arrow into a reward by comparing the item's sprite with the
 * assigned reward sprites. It then saves PlayerData, refreshes the currency display, and shows
 * either the prize or the no-prize message through WheelUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelPrizer : MonoBehaviour
{
    public Sprite Currency;
    public Sprite TP;
    public Sprite CellRemoval;
    public Sprite Ressurection;
    public Sprite FreeSpin;
    public Sprite MSIncrease;
    public Sprite None;

    public void RevenuePlayer(WheelItem item)
    {
        // Compares sprite references. Each check is a separate if, so an item matching no sprite
        // still saves and shows the prize.
        if(item.img.sprite==Currency)
        {
            int amountInInt;
            // The amount comes from the item's label text; if it doesn't parse, TryParse leaves 0
            // and nothing is added.
            int.TryParse(item.amount.text, out amountInInt);
            PlayerData.instance.Currency+=amountInInt;
        }

        if(item.img.sprite==TP)
        {
            PlayerData.instance.teleportBuffsAmount+=2;
        }

        if (item.img.sprite == CellRemoval)
        {
            PlayerData.instance.destroyCellBuffsAmount+=2;
        }

        if (item.img.sprite == Ressurection)
        {
            PlayerData.instance.ressurectionBuffsAmount+=2;
        }

        if(item.img.sprite==FreeSpin)
        {
            // Setting the date to now makes the next spin free, since WheelSpinner and WheelUI
            // treat Now >= nextSpinDate as a free spin.
            PlayerData.instance.nextSpinDate = System.DateTime.Now;
        }

        if (item.img.sprite == MSIncrease)
        {
            PlayerData.instance.moveSpeedBuffsAmount++;
        }

        // Returns early so PrizeShower is not called for an empty prize.
        if(item.img.sprite==None)
        {
            FindObjectOfType<WheelUI>().WonNothing();
            FindObjectOfType<MenuNavigation>().ShowCurrency();

            PlayerData.instance.SaveToCloudAndDevice();

            return;
        }   

        PlayerData.instance.SaveToCloudAndDevice();

        FindObjectOfType<MenuNavigation>().ShowCurrency();  

        FindObjectOfType<WheelUI>().PrizeShower(item);
        
    }
}
