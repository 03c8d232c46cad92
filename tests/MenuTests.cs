using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Helpers for the menu and shop tests: a start on a given folder, the save file, what a named object shows.
static class Play
{
    public static PlayerData Data => PlayerData.instance;

    public static void Reboot(string folder) => Host.Boot(folder);

    public static GameData Saved(string folder) => GameData.FromBytes(File.ReadAllBytes(Path.Combine(folder, "levelsdata.dat")));

    public static string Status() => StatusBar.instance.GetComponent<Text>().text;

    public static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    public static string Text(string name) => Get<Text>(name).text;

    public static bool Shown(string name) => GameObject.Find(name);

    // Forgets the sign-in and the store that the Google Play and billing stand-ins keep for the whole process.
    public static void ForgetServices()
    {
        typeof(GooglePlayGames.PlayGamesPlatform).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            typeof(IAPController).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}

public class MenuTests
{
    [Fact]
    public void FirstStartMakesAndAppliesTheSaveAndAsksOnceAboutTheCloud()
    {
        string folder = Game.Boot();
        GameData first = Play.Saved(folder);
        Assert.Equal((25, 2, 4, 2, 0.6f, 0.7f, true), (first.Currency, first.levelSkips, first.GMSpeed, first.mobileControlType, first.MusicVolume, first.SoundVolume, first.firstLaunch));
        Assert.Equal(new List<int> { 1 }, first.levelsUnlockedList);
        Assert.Equal((4, MobileControlType.Joystick), (GameManager.instance.speed, GameManager.instance.mobileControl));
        Assert.Equal((0.6f, 0.7f, 1), (SoundManager.instance.music.volume, SoundManager.instance.explosion.volume, SoundManager.instance.music.playCount));
        Assert.Contains("Currency: 25", Host.Show());
        Assert.True(Play.Shown("GPSAcceptionPanel"));
        Assert.Contains("No save file on device, creating", Play.Status());

        Play.ForgetServices();
        Game.Run("tap Yes");
        Play.Reboot(folder);
        Assert.False(Play.Shown("GPSAcceptionPanel"));
        Assert.DoesNotContain("creating", Play.Status());
        Assert.Equal(("25", 0.6f), (Play.Text("Currency"), SoundManager.instance.music.volume));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void CloudKeepsASaveThatLoadsBackOverTheDevicesOne()
    {
        Play.ForgetServices();
        string folder = Game.Boot();
        Game.Run("tap MenuNavigation.AcceptGPGCloud true");
        Assert.False(Play.Shown("GPSAcceptionPanel"));
        Assert.Contains("User signed in", Play.Status());
        Game.Run("tap MenuNavigation.OpenScene Shop", "tap BuffsTab", "tap CellRemovals/Buy");
        GameData cloud = GameData.FromBytes(File.ReadAllBytes(Directory.GetFiles(Path.Combine(folder, "cloud"), "*.sav").Single()));
        Assert.Equal((15, 4), (cloud.Currency, cloud.destroyCellBuffsAmount));
        Assert.Contains("Writing save file", Play.Status());

        Game.Run("tap MenuNavigation.DisconnectFromGP");
        Assert.Contains("Signing user out", Play.Status());
        Play.ForgetServices();
        Play.Reboot(folder);
        Assert.DoesNotContain("User signed in", Play.Status());
        Game.Run("tap MenuNavigation.OpenScene Shop", "tap BuffsTab", "tap Resurrections/Buy", "tap BackButton");
        Assert.Equal((10, 15), (Play.Saved(folder).Currency, GameData.FromBytes(File.ReadAllBytes(Directory.GetFiles(Path.Combine(folder, "cloud"), "*.sav").Single())).Currency));
        Game.Run("tap OptionsButton", "tap ConnectButton", "tap LoadCloudButton");
        Assert.Contains("Save loaded", Play.Status());
        Play.ForgetServices();
        Play.Reboot(folder);
        Assert.Contains("User signed in", Play.Status());
        Assert.Equal(("15", 3), (Play.Text("Currency"), Play.Data.ressurectionBuffsAmount));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void LevelListShowsProgressAndASkipUnlocksTheNextLevel()
    {
        string folder = Game.Boot();
        Play.Data.levelsUnlockedList.Add(2);
        Play.Data.levelsCompletedList.Add(1);
        Play.Data.levelsStarsDict[1] = 2;
        Play.Data.levelsScoreDict[1] = 700;
        Play.Data.levelsTimeDict[1] = 75;
        Play.Data.levelsCheatDict[1] = 0;
        Game.Run("tap No", "tap PlayButton");
        string screen = Host.Show();
        Assert.Contains("[Level1] colour RGBA(0.000, 1.000, 0.000, 0.900)", screen);
        Assert.Contains("Name: 1.First steps", screen);
        Assert.Equal((true, true, false), (Play.Shown("Level1/Star1"), Play.Shown("Level1/Star2"), Play.Shown("Level1/Star3")));
        Assert.Equal(("Score: 700", "1:15"), (Play.Text("Level1/Best/Score"), Play.Text("Level1/Best/Time")));
        Assert.Contains("[Level2] colour RGBA(1.000, 0.000, 0.000, 0.800)", screen);
        Assert.False(Play.Shown("Level2/Best"));
        Assert.Contains("[Level3] (off)", screen);

        Game.Run("tap SkipButton");
        Assert.Contains("[Level3] colour RGBA(1.000, 0.000, 0.000, 0.800)", Host.Show());
        Assert.Equal("1", Play.Text("Skips"));
        Game.Run("tap Level3");
        Assert.Equal(3, FieldCeller.fieldInstance.levelNumber);
        Assert.Equal(1, Play.Saved(folder).levelSkips);
        Assert.Equal(new List<int> { 1, 2, 3 }, Play.Saved(folder).levelsUnlockedList);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Theory]
    [InlineData(0, 1)] // no skip left
    [InlineData(2, 3)] // the last level is already open
    public void SkipLevelDoesNothingWithoutASkipOrANextLevel(int skips, int unlocked)
    {
        Game.Boot();
        Play.Data.levelSkips = skips;
        Play.Data.levelsUnlockedList = Enumerable.Range(1, unlocked).ToList();
        Game.Run("tap No", "tap PlayButton", "tap SkipButton");
        Assert.Equal((skips, unlocked), (Play.Data.levelSkips, Play.Data.levelsUnlockedList.Count));
        Assert.Equal(skips.ToString(), Play.Text("Skips"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void EveryFieldOfTheSaveComesBackOnALaterStart()
    {
        string folder = Game.Boot();
        PlayerData data = Play.Data;
        FieldInfo[] fields = typeof(PlayerData).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        int n = 2;
        foreach (FieldInfo f in fields)
        {
            object v = f.FieldType == typeof(int) ? n++ : f.FieldType == typeof(float) ? n++ / 10f : f.FieldType == typeof(bool) ? !(bool)f.GetValue(data)
                : f.FieldType == typeof(DateTime) ? new DateTime(2030, 1, n++) : f.FieldType == typeof(List<int>) ? new List<int> { n++, n++ }
                : (object)new Dictionary<int, int> { { n++, n++ } };
            f.SetValue(data, v);
        }
        data.language = 1;
        data.GMSpeed = 3;
        data.mobileControlType = 1;
        data.useGoogleCloud = false;
        Dictionary<string, object> before = fields.ToDictionary(f => f.Name, f => f.GetValue(data));
        data.SaveToDevice();

        Play.Reboot(folder);
        foreach (FieldInfo f in fields)
        {
            Assert.Equal(before[f.Name], f.GetValue(Play.Data));
        }
        Assert.DoesNotContain("creating", Play.Status());
        Assert.Equal((3, MobileControlType.Buttons), (GameManager.instance.speed, GameManager.instance.mobileControl));
        Assert.Equal("Главное меню", Play.Text("Title"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void WheelSpinsSlowsStopsAndGrantsThePrizeUnderTheArrow()
    {
        string folder = Game.Boot();
        Game.Run("tap No", "tap WheelButton");
        Assert.True(Play.Shown("FreeSpinNow"));
        Assert.Equal("Free", Play.Text("FreePrice/Text"));
        UnityEngine.Random.InitState(10);
        Game.Run("tap SpinButton");
        Rigidbody2D wheel = Play.Get<Rigidbody2D>("Wheel");
        float early = wheel.angularVelocity;
        Host.Wait(1);
        Assert.InRange(wheel.angularVelocity, 31, early - 1);
        Assert.False(Play.Get<Button>("SpinButton").interactable);
        Host.Wait(30);
        Assert.Equal(0, wheel.angularVelocity);
        Assert.Equal(("Coins", "25"), (Play.Get<Image>("RewardImage").sprite.name, Play.Text("Reward/Amount")));
        Assert.Equal(("50", 50), (Play.Text("Currency"), Play.Saved(folder).Currency));
        Assert.InRange(Play.Saved(folder).nextSpinDate, DateTime.Now.AddHours(23.9), DateTime.Now.AddDays(1));
        Assert.True(Play.Shown("NextSpin"));
        Assert.StartsWith("23:59:", Play.Text("NextSpinDate"));
        Assert.Equal("15", Play.Text("SpinPrice/Price"));

        Game.Run("tap SpinButton");
        Host.Wait(30);
        Assert.Equal(0, wheel.angularVelocity);
        int won = Play.Shown("Reward") && Play.Get<Image>("RewardImage").sprite.name == "Coins" ? int.Parse(Play.Text("Reward/Amount")) : 0;
        Assert.Equal(50 - 15 + won, Play.Saved(folder).Currency);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Theory]
    [InlineData(false, 10, 0, 0, true)] // a free spin is due
    [InlineData(true, 10, 15, 15, true)] // paid: the price rises by 5
    [InlineData(true, 10, 14, 15, false)] // paid, coins short: the button is off
    [InlineData(true, 38, 100, 40, true)] // the price stops at 40
    public void WheelPriceIsFreeOnceADayElseRisingToForty(bool spunToday, int cost, int coins, int price, bool canSpin)
    {
        Game.Boot();
        Play.Data.nextSpinDate = spunToday ? DateTime.Now.AddHours(5) : DateTime.Now.AddSeconds(-1);
        Play.Data.spinCost = cost;
        Play.Data.Currency = coins;
        Game.Run("tap No", "tap WheelButton");
        Assert.Equal(price, Play.Get<WheelSpinner>("Wheel").price);
        Assert.Equal(canSpin, Play.Get<Button>("SpinButton").interactable);
        Assert.Equal(spunToday ? price.ToString() : "Free", spunToday ? Play.Text("SpinPrice/Price") : Play.Text("FreePrice/Text"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Theory]
    [InlineData("Item1", "Currency", 10)]
    [InlineData("Item2", "teleportBuffsAmount", 2)]
    [InlineData("Item4", "destroyCellBuffsAmount", 2)]
    [InlineData("Item5", "ressurectionBuffsAmount", 2)]
    [InlineData("Item7", "moveSpeedBuffsAmount", 1)]
    [InlineData("Item6", null, 0)] // a free spin: due at once
    [InlineData("Item8", null, 0)] // nothing
    public void WheelPrizerGrantsEachPrizeAndSavesIt(string item, string field, int gain)
    {
        string folder = Game.Boot();
        Play.Data.nextSpinDate = DateTime.Now.AddDays(1);
        Game.Run("tap No", "tap WheelButton");
        string[] counted = { "Currency", "teleportBuffsAmount", "destroyCellBuffsAmount", "ressurectionBuffsAmount", "moveSpeedBuffsAmount" };
        Dictionary<string, int> before = counted.ToDictionary(f => f, f => (int)typeof(PlayerData).GetField(f).GetValue(Play.Data));
        Play.Get<WheelPrizer>("WheelPanel").RevenuePlayer(Play.Get<WheelItem>(item));
        Game.Run("wait 0.02");
        GameData saved = Play.Saved(folder);
        foreach (string f in counted)
        {
            Assert.Equal(before[f] + (f == field ? gain : 0), (int)typeof(GameData).GetField(f).GetValue(saved));
        }
        Assert.Equal(item == "Item6", saved.nextSpinDate <= DateTime.Now);
        Assert.Equal(item == "Item8", Play.Shown("WonNothing"));
        Assert.Equal(item != "Item8", Play.Shown("RewardImage"));
        Assert.Equal(before["Currency"] + (field == "Currency" ? gain : 0), int.Parse(Play.Text("Currency")));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void OptionsAreAppliedAndSaved()
    {
        string folder = Game.Boot();
        Game.Run("tap No", "tap OptionsButton", "set ControlDropdown 1", "set SpeedSlider 2", "set MusicSlider 0.25", "set SoundSlider 0.5", "set AskForAdsToggle true");
        Assert.Equal((2, MobileControlType.Buttons, true), (GameManager.instance.speed, GameManager.instance.mobileControl, Play.Data.askForAds));
        Assert.Equal((0.25f, 0.5f, 0.5f), (SoundManager.instance.music.volume, SoundManager.instance.eat.volume, SoundManager.instance.SoundVolume));
        GameData saved = Play.Saved(folder);
        Assert.Equal((1, 2, 0.25f, 0.5f, true), (saved.mobileControlType, saved.GMSpeed, saved.MusicVolume, saved.SoundVolume, saved.askForAds));

        Play.Reboot(folder);
        Game.Run("tap OptionsButton");
        string screen = Host.Show();
        foreach (string shown in new[] { "ControlDropdown = 1", "SpeedSlider = 2", "MusicSlider = 0.25", "SoundSlider = 0.5", "AskForAdsToggle = True" })
        {
            Assert.Contains(shown, screen);
        }
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void LanguageButtonTurnsEveryTextToRussianAndBack()
    {
        string folder = Game.Boot();
        Game.Run("tap No", "tap OptionsButton", "tap LanguageButton");
        Play.Reboot(folder);
        Game.Run("tap OptionsButton", "tap TutorialButton");
        List<TextLocalizer> texts = Engine.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<TextLocalizer>()).Where(t => t).ToList();
        Assert.True(texts.Count >= 15);
        Assert.All(texts, t => Assert.Equal(t.rus, t.GetComponent<Text>().text));
        Assert.Contains("[LanguageButton] Russian flag", Host.Show());
        Assert.Equal("Выход", Play.Text("QuitButton/Label"));

        Game.Run("tap LanguageButton");
        Assert.All(texts, t => Assert.Equal(t.eng, t.GetComponent<Text>().text));
        Assert.Contains("[LanguageButton] English flag", Host.Show());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TutorialPagesWrapAtBothEnds()
    {
        Game.Boot();
        Game.Run("tap No", "tap TutorialButton");
        TutorialShower tutorial = Play.Get<TutorialShower>("TutorialPanel");
        Func<string> pages = () => string.Join(",", tutorial.helpPanels.Where(p => p.activeSelf).Select(p => p.name));
        Assert.Equal("Page1", pages());
        Game.Run("tap PreviousPage");
        Assert.Equal("Page3", pages());
        Game.Run("tap NextPage");
        Assert.Equal("Page1", pages());
        Game.Run("tap NextPage", "tap NextPage");
        Assert.Equal("Page3", pages());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void QuitPanelAsksAndYesClosesTheApp()
    {
        Game.Boot();
        Game.Run("tap No", "tap QuitButton");
        Assert.Equal("Quit the game?", Play.Text("QuitPanel/Question"));
        Game.Run("tap No");
        Assert.False(Play.Shown("QuitPanel"));
        Assert.False(Host.Quit);
        Game.Run("tap QuitButton", "tap Yes");
        Assert.True(Host.Quit);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
