/*
 * Tests the shop through its tabs, purchases, videos, sharing and skins, and the store's purchase
 * callback. Counts reads the same six integer fields by name from either PlayerData or GameData,
 * so the copy in memory and the copy on disk compare as equal dictionaries. The checks confirm
 * that each change is saved and shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Every name here must be an int field on both PlayerData and GameData; the cast in Counts
    /// depends on it.
    /// </summary>
    static readonly string[] Counted = { "Currency", "levelSkips", "teleportBuffsAmount", "destroyCellBuffsAmount", "ressurectionBuffsAmount", "moveSpeedBuffsAmount" };

    static Dictionary<string, int> Counts(object data) => Counted.ToDictionary(f => f, f => (int)data.GetType().GetField(f).GetValue(data));

    /// <summary>
    /// Lists the distinct sprite names of every object carrying the tag, sorted so the result can
    /// be compared as an array.
    /// </summary>
    static string[] Sprites(string tag) => GameObject.FindGameObjectsWithTag(tag).Select(g => g.GetComponent<SpriteRenderer>().sprite.name).Distinct().OrderBy(n => n).ToArray();

    /// <summary>
    /// The shop opens on the coins tab. A teleport costs 15, taking 25 down to 10. A skip is
    /// refused, and its warning fades after 3 seconds. A coin pack fails with PaymentDeclined. A
    /// video adds between 5 and 15 coins. Two shares add 100, and skins 1 and 2 together take those
    /// 100 back. Skin 3 is refused. Bought skins then appear in level 3.
    /// </summary>
    [Fact]
    public void ShopTabsBuffsSkinsCoinPacksVideoAndShare()
    {
        Game.ForgetServices();
        string folder = Game.Boot();
        Game.Run("tap No", "tap ShopButton");
        Assert.Equal((true, false, false), (Game.Shown("CoinsPanel"), Game.Shown("BuffsPanel"), Game.Shown("SkinsPanel")));
        Game.Run("tap ShopNavigation.Click BuffsTab", "tap Teleports/Buy");
        Assert.Equal((false, true, false), (Game.Shown("CoinsPanel"), Game.Shown("BuffsPanel"), Game.Shown("SkinsPanel")));
        Assert.Equal(("10", "4"), (Game.Text("Currency"), Game.Text("Teleports/Have")));
        Game.Run("tap LevelSkips/Buy");
        Text warning = Game.Get<Text>("WarningText");
        Assert.Equal(("Not enough money", "2"), (warning.text, Game.Text("LevelSkips/Have")));
        Assert.True(warning.canvasAlpha > 0);
        Host.Wait(3);
        Assert.Contains("WarningText: Not enough money (faded)", Host.Show());

        Game.Run("tap ShopNavigation.Click CoinsTab", "tap Buy300");
        Assert.Contains("OnPurchaseFailed", warning.text);
        Assert.Contains("PaymentDeclined", warning.text);
        Assert.Equal(10, Game.Data.Currency);
        Game.Run("tap VideoReward");
        Assert.InRange(Game.Data.Currency, 15, 25);
        int coins = Game.Data.Currency;
        // The two shares together must add exactly 100 to the saved coins.
        Game.Run("tap Share", "tap Share");
        Assert.Equal(coins + 100, Game.Saved(folder).Currency);

        Game.Run("tap ShopNavigation.Click SkinsTab", "tap BuySkin1", "tap BuySkin2");
        Assert.Equal((true, true, false), (Game.Shown("Skin1/Bought"), Game.Shown("Skin2/Bought"), Game.Shown("Skin3/Bought")));
        Assert.Equal(new List<int> { 1, 2 }, Game.Saved(folder).skinsAvialibleList);
        Assert.Equal((coins).ToString(), Game.Text("Currency"));
        Host.Wait(3);
        Game.Run("tap BuySkin3");
        Assert.Equal(("Not enough money", false), (warning.text, Game.Shown("Skin3/Bought")));
        Assert.True(warning.canvasAlpha > 0);
        Game.Run("tap BackButton", "tap ShopButton", "tap Buy300");
        Assert.Contains("OnPurchaseFailed", Game.Get<Text>("WarningText").text);

        Random.InitState(1);
        Game.Run("tap BackButton", "tap PlayButton", "tap SkipButton", "tap SkipButton", "tap Level3");
        Assert.Equal(new[] { "Ice", "Ice skin 2" }, Sprites("Ice"));
        // The enemy skin is chosen at random, so the level is replayed up to 10 times until the
        // first enemy sprite is no longer the default.
        for (int tries = 0; tries < 10 && Sprites("Enemy")[0] == "Enemy"; tries++)
        {
            Game.Run("tap MenuNavigation.ReplayLevelConfirm");
        }
        Assert.Equal(new[] { "Enemy skin 1" }, Sprites("Enemy"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Starts with 3 of the buff and exactly its price in coins. The purchase must leave 0 coins
    /// and 4 of the buff, saved and shown. With one coin short, nothing may change and a warning
    /// must appear.
    /// </summary>
    [Theory]
    [InlineData("BuySpeed", "MoveSpeed", "moveSpeedBuffsAmount", 15)] // 5 a speed buff already had (3)
    [InlineData("BuyCellDelete", "CellRemovals", "destroyCellBuffsAmount", 10)]
    [InlineData("BuyRespawn", "Resurrections", "ressurectionBuffsAmount", 5)]
    [InlineData("BuySkip", "LevelSkips", "levelSkips", 30)]
    public void BuyingABuffCostsItsPriceOrWarnsWhenShort(string buy, string row, string field, int cost)
    {
        string folder = Game.Boot();
        typeof(PlayerData).GetField(field).SetValue(Game.Data, 3);
        Game.Data.Currency = cost;
        Game.Run("tap No", "tap ShopButton", "tap BuffsTab");
        Assert.Equal(cost.ToString(), Game.Text(row + "/Cost"));
        Game.Run("tap BuyController." + buy);
        // The expected counts come from memory after the purchase and must equal the saved ones,
        // so the purchase is written to disk.
        Dictionary<string, int> expected = Counts(Game.Data);
        Assert.Equal((0, 4), (expected["Currency"], expected[field]));
        Assert.Equal(expected, Counts(Game.Saved(folder)));
        Assert.Equal(("0", "4", ""), (Game.Text("Currency"), Game.Text(row + "/Have"), Game.Text("WarningText")));

        Game.Data.Currency = cost - 1;
        expected["Currency"] = cost - 1;
        Game.Run("tap BuyController." + buy);
        Assert.Equal(expected, Counts(Game.Data));
        Assert.Equal("Not enough money", Game.Text("WarningText"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// The reward is chosen with SetGood and then granted. A cell removal adds 1 and is saved. Gems
    /// change nothing in the menu.
    /// </summary>
    [Theory]
    [InlineData("CellRemoval", "destroyCellBuffsAmount", 1)]
    [InlineData("Gems", null, 0)] // no gems outside a level
    public void AWatchedVideoGrantsItsRewardAndSaves(string reward, string field, int gain)
    {
        string folder = Game.Boot();
        Game.Run("tap No", "tap ShopButton");
        Dictionary<string, int> expected = Counts(Game.Data);
        if (field != null)
        {
            expected[field] += gain;
        }
        AdsManager.instance.SetGood(reward, 7);
        AdsManager.instance.GiftGoodsForAdd();
        Assert.Equal(expected, Counts(Game.Saved(folder)));
        Assert.Equal(expected["Currency"].ToString(), Game.Text("Currency"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Calls the store's ProcessPurchase directly for each coin pack. The saved coins must be 25
    /// plus the pack, with showAdds turned off.
    /// </summary>
    [Theory]
    [InlineData(300)]
    [InlineData(700)]
    [InlineData(1100)]
    [InlineData(2000)]
    public void APaidCoinPackAddsItsCoinsAndTurnsAdsOff(int coins)
    {
        Game.ForgetServices();
        string folder = Game.Boot();
        Game.Run("tap No", "tap ShopButton");
        // The store controller is read from a private static field, so the test can look up the
        // pack's product.
        IStoreController store = (IStoreController)typeof(IAPController).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // The product ID comes from the public static field named from the pack size; 300 reads
        // Coins300ID.
        PurchaseProcessingResult result = Object.FindObjectOfType<IAPController>().ProcessPurchase(new PurchaseEventArgs(store.products.WithID((string)typeof(IAPController).GetField("Coins" + coins + "ID").GetValue(null))));
        Assert.Equal(PurchaseProcessingResult.Complete, result);
        Assert.Equal((25 + coins, false), (Game.Saved(folder).Currency, Game.Saved(folder).showAdds));
        Assert.Equal((25 + coins).ToString(), Game.Text("Currency"));
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
