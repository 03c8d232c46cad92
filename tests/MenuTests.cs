/*
 * Drives the menu scenes through scripted commands and checks the results on screen, in the
 * singleton managers and in the save read back from the folder that Game.Boot returns. Each test
 * boots, acts through Game.Run command strings such as "tap X" or "set Slider 0.5", and ends by
 * asserting Engine.ExceptionCount is zero, so any exception raised during the run fails the test.
 * A later start is simulated with Host.Boot on the same folder, which makes the second half of a
 * test depend only on what the first half wrote. Most tests first answer the cloud prompt with
 * "tap No".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// A fresh start must write a save with the default values and push them into GameManager and
    /// SoundManager. It must also show the cloud prompt. After the prompt is answered Yes and the
    /// game restarts, the prompt is gone and the status no longer reports creating a save.
    /// </summary>
    [Fact]
    public void FirstStartMakesAndAppliesTheSaveAndAsksOnceAboutTheCloud()
    {
        string folder = Game.Boot();
        GameData first = Game.Saved(folder);
        // mobileControlType 2 in the save is expected to reach GameManager as
        // MobileControlType.Joystick; the options test expects 1 to mean Buttons.
        Assert.Equal((25, 2, 4, 2, 0.6f, 0.7f, true), (first.Currency, first.levelSkips, first.GMSpeed, first.mobileControlType, first.MusicVolume, first.SoundVolume, first.firstLaunch));
        Assert.Equal(new List<int> { 1 }, first.levelsUnlockedList);
        Assert.Equal((4, MobileControlType.Joystick), (GameManager.instance.speed, GameManager.instance.mobileControl));
        // A playCount of 1 means the music was started exactly once during boot.
        Assert.Equal((0.6f, 0.7f, 1), (SoundManager.instance.music.volume, SoundManager.instance.explosion.volume, SoundManager.instance.music.playCount));
        Assert.Contains("Currency: 25", Host.Show());
        Assert.True(Game.Shown("GPSAcceptionPanel"));
        Assert.Contains("No save file on device, creating", Game.Status());

        Game.ForgetServices();
        Game.Run("tap Yes");
        // Restarting on the same folder means every value checked below comes from the written
        // file and not from defaults.
        Host.Boot(folder);
        Assert.False(Game.Shown("GPSAcceptionPanel"));
        // The missing "creating" status shows that the restart found the save made on the first
        // start.
        Assert.DoesNotContain("creating", Game.Status());
        Assert.Equal(("25", 0.6f), (Game.Text("Currency"), SoundManager.instance.music.volume));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Accepting the cloud and opening the shop must produce exactly one .sav file under
    /// folder/cloud, and a purchase made while signed in must reach that file. Once signed out, a
    /// purchase changes only the device save. Loading from the cloud and restarting then brings the
    /// cloud values back.
    /// </summary>
    [Fact]
    public void CloudKeepsASaveThatLoadsBackOverTheDevicesOne()
    {
        Game.ForgetServices();
        string folder = Game.Boot();
        Game.Run("tap MenuNavigation.AcceptGPGCloud true");
        Assert.False(Game.Shown("GPSAcceptionPanel"));
        Assert.Contains("User signed in", Game.Status());
        Game.Run("tap MenuNavigation.OpenScene Shop");
        // Assert.Single fails if the cloud folder holds zero files or more than one.
        Assert.Single(Directory.GetFiles(Path.Combine(folder, "cloud"), "*.sav"));
        Game.Run("tap BuffsTab", "tap CellRemovals/Buy");
        // The cloud copy is read from disk, so this checks the written bytes. Buying a cell
        // removal takes 10 coins: 25 becomes 15.
        GameData cloud = GameData.FromBytes(File.ReadAllBytes(Directory.GetFiles(Path.Combine(folder, "cloud"), "*.sav").Single()));
        Assert.Equal((15, 4), (cloud.Currency, cloud.destroyCellBuffsAmount));
        Assert.Contains("Writing save file", Game.Status());

        Game.Run("tap MenuNavigation.DisconnectFromGP");
        Assert.Contains("Signing user out", Game.Status());
        Game.ForgetServices();
        Host.Boot(folder);
        Assert.DoesNotContain("User signed in", Game.Status());
        Game.Run("tap MenuNavigation.OpenScene Shop", "tap BuffsTab", "tap Resurrections/Buy", "tap BackButton");
        // Device: 15 less 5 for a resurrection gives 10. Cloud: still 15, because the purchase was
        // made after signing out.
        Assert.Equal((10, 15), (Game.Saved(folder).Currency, GameData.FromBytes(File.ReadAllBytes(Directory.GetFiles(Path.Combine(folder, "cloud"), "*.sav").Single())).Currency));
        Game.Run("tap OptionsButton", "tap ConnectButton", "tap LoadCloudButton");
        Assert.Contains("Save loaded", Game.Status());
        Game.ForgetServices();
        Host.Boot(folder);
        Assert.Contains("User signed in", Game.Status());
        // Both the coins label and the buff count are read after the restart, so they come from
        // the save that the cloud load wrote.
        Assert.Equal(("15", 3), (Game.Text("Currency"), Game.Data.ressurectionBuffsAmount));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Seeds progress for level 1 and unlocks level 2, then checks the level list. A completed
    /// level is green with alpha 0.9, an unlocked level is red with alpha 0.8, and a locked level
    /// is off. A skip then unlocks level 3 and is saved.
    /// </summary>
    [Fact]
    public void LevelListShowsProgressAndASkipUnlocksTheNextLevel()
    {
        string folder = Game.Boot();
        // These edits go into Game.Data before any tap, so the level list built by "tap
        // PlayButton" already sees them.
        Game.Data.levelsUnlockedList.Add(2);
        Game.Data.levelsCompletedList.Add(1);
        Game.Data.levelsStarsDict[1] = 2;
        Game.Data.levelsScoreDict[1] = 700;
        Game.Data.levelsTimeDict[1] = 75;
        Game.Data.levelsCheatDict[1] = 0;
        Game.Run("tap No", "tap PlayButton");
        string screen = Host.Show();
        Assert.Contains("[Level1] colour RGBA(0.000, 1.000, 0.000, 0.900)", screen);
        Assert.Contains("Name: 1.First steps", screen);
        Assert.Equal((true, true, false), (Game.Shown("Level1/Star1"), Game.Shown("Level1/Star2"), Game.Shown("Level1/Star3")));
        // 75 seconds is shown as minutes and seconds: 75 = 1*60 + 15 gives "1:15".
        Assert.Equal(("Score: 700", "1:15"), (Game.Text("Level1/Best/Score"), Game.Text("Level1/Best/Time")));
        Assert.Contains("[Level2] colour RGBA(1.000, 0.000, 0.000, 0.800)", screen);
        Assert.False(Game.Shown("Level2/Best"));
        Assert.Contains("[Level3] (off)", screen);

        // Skips go from the default 2 down to 1, and level 3 changes from off to red.
        Game.Run("tap SkipButton");
        Assert.Contains("[Level3] colour RGBA(1.000, 0.000, 0.000, 0.800)", Host.Show());
        Assert.Equal("1", Game.Text("Skips"));
        Game.Run("tap Level3");
        Assert.Equal(3, FieldCeller.fieldInstance.levelNumber);
        // The save is read from disk, so both the spent skip and the new unlock must already be
        // written by the time level 3 opens.
        Assert.Equal(1, Game.Saved(folder).levelSkips);
        Assert.Equal(new List<int> { 1, 2, 3 }, Game.Saved(folder).levelsUnlockedList);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Case 1: with 0 skips, only level 1 is unlocked. Case 2: with 2 skips, Enumerable.Range(1, 3)
    /// unlocks [1, 2, 3]. In both cases the skip must leave the count, the list length and the
    /// label unchanged.
    /// </summary>
    [Theory]
    [InlineData(0, 1)] // no skip left
    [InlineData(2, 3)] // the last level is already open
    public void SkipLevelDoesNothingWithoutASkipOrANextLevel(int skips, int unlocked)
    {
        Game.Boot();
        Game.Data.levelSkips = skips;
        Game.Data.levelsUnlockedList = Enumerable.Range(1, unlocked).ToList();
        Game.Run("tap No", "tap PlayButton", "tap SkipButton");
        Assert.Equal((skips, unlocked), (Game.Data.levelSkips, Game.Data.levelsUnlockedList.Count));
        Assert.Equal(skips.ToString(), Game.Text("Skips"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Gives every public instance field declared on PlayerData a distinct value, saves to the
    /// device, restarts and compares each field. Inherited fields are left out by DeclaredOnly.
    /// </summary>
    [Fact]
    public void EveryFieldOfTheSaveComesBackOnALaterStart()
    {
        string folder = Game.Boot();
        PlayerData data = Game.Data;
        FieldInfo[] fields = typeof(PlayerData).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        // A running counter n, starting at 2, makes each value unique by type. Ints take n. Floats
        // take n/10. Bools are flipped. Dates use day n of January 2030. Lists take two values.
        // Any other field gets a one-entry dictionary. For example, an int followed by a float
        // gets 2 and then 0.3. A DateTime field works only while n is still 31 or less.
        int n = 2;
        foreach (FieldInfo f in fields)
        {
            // The (object) cast on the last branch gives the whole conditional the type object, so
            // every branch fits.
            object v = f.FieldType == typeof(int) ? n++ : f.FieldType == typeof(float) ? n++ / 10f : f.FieldType == typeof(bool) ? !(bool)f.GetValue(data)
                : f.FieldType == typeof(DateTime) ? new DateTime(2030, 1, n++) : f.FieldType == typeof(List<int>) ? new List<int> { n++, n++ }
                : (object)new Dictionary<int, int> { { n++, n++ } };
            f.SetValue(data, v);
        }
        // These overrides replace counter values with ones the checks below depend on. Language 1
        // gives the Russian title, speed 3 reaches GameManager, and control 1 maps to Buttons.
        data.language = 1;
        data.GMSpeed = 3;
        data.mobileControlType = 1;
        data.useGoogleCloud = false;
        // The snapshot is taken after the overrides, so it matches exactly what SaveToDevice
        // writes.
        Dictionary<string, object> before = fields.ToDictionary(f => f.Name, f => f.GetValue(data));
        data.SaveToDevice();

        Host.Boot(folder);
        foreach (FieldInfo f in fields)
        {
            // Assert.Equal compares lists and dictionaries element by element, not by reference.
            Assert.Equal(before[f.Name], f.GetValue(Game.Data));
        }
        Assert.DoesNotContain("creating", Game.Status());
        Assert.Equal((3, MobileControlType.Buttons), (GameManager.instance.speed, GameManager.instance.mobileControl));
        Assert.Equal("Главное меню", Game.Text("Title"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// The first spin is free. With seed 10 the wheel slows and stops on a 25-coin prize: 25 + 25 =
    /// 50. The next free spin moves a day ahead and the price becomes 15. A second spin then costs
    /// 15 and adds whatever it wins.
    /// </summary>
    [Fact]
    public void WheelSpinsSlowsStopsAndGrantsThePrizeUnderTheArrow()
    {
        string folder = Game.Boot();
        Game.Run("tap No", "tap WheelButton");
        Assert.True(Game.Shown("FreeSpinNow"));
        Assert.Equal("Free", Game.Text("FreePrice/Text"));
        // Fixing the random seed makes the first spin's speed and prize repeatable.
        UnityEngine.Random.InitState(10);
        Game.Run("tap SpinButton");
        Rigidbody2D wheel = Game.Get<Rigidbody2D>("Wheel");
        float early = wheel.angularVelocity;
        Host.Wait(1);
        // After one second the speed must have dropped by at least 1 but still be 31 or more, so
        // the wheel is slowing but has not stopped.
        Assert.InRange(wheel.angularVelocity, 31, early - 1);
        Assert.False(Game.Get<Button>("SpinButton").interactable);
        Host.Wait(30);
        Assert.Equal(0, wheel.angularVelocity);
        Assert.Equal(("Coins", "25"), (Game.Get<Image>("RewardImage").sprite.name, Game.Text("Reward/Amount")));
        Assert.Equal(("50", 50), (Game.Text("Currency"), Game.Saved(folder).Currency));
        Assert.InRange(Game.Saved(folder).nextSpinDate, DateTime.Now.AddHours(23.9), DateTime.Now.AddDays(1));
        Assert.True(Game.Shown("NextSpin"));
        Assert.StartsWith("23:59:", Game.Text("NextSpinDate"));
        Assert.Equal("15", Game.Text("SpinPrice/Price"));

        Game.Run("tap SpinButton");
        Host.Wait(30);
        Assert.Equal(0, wheel.angularVelocity);
        // The second prize is not fixed, so only a coins prize shown on screen is added to the
        // expected total.
        int won = Game.Shown("Reward") && Game.Get<Image>("RewardImage").sprite.name == "Coins" ? int.Parse(Game.Text("Reward/Amount")) : 0;
        Assert.Equal(50 - 15 + won, Game.Saved(folder).Currency);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// In both rows the next free spin is 5 hours away, so the price is the saved spinCost of 15.
    /// With 15 coins the spin button is enabled; with 14 it is disabled. The "Free" label is
    /// checked only when spunToday is false.
    /// </summary>
    [Theory]
    [InlineData(true, 15, 15, 15, true)] // paid: the saved price
    [InlineData(true, 15, 14, 15, false)] // paid, coins short: the button is off
    public void WheelPriceIsFreeOnceADayElseTheSavedPrice(bool spunToday, int cost, int coins, int price, bool canSpin)
    {
        Game.Boot();
        Game.Data.nextSpinDate = spunToday ? DateTime.Now.AddHours(5) : DateTime.Now.AddSeconds(-1);
        Game.Data.spinCost = cost;
        Game.Data.Currency = coins;
        Game.Run("tap No", "tap WheelButton");
        Assert.Equal(price, Game.Get<WheelSpinner>("Wheel").price);
        Assert.Equal(canSpin, Game.Get<Button>("SpinButton").interactable);
        Assert.Equal(spunToday ? price.ToString() : "Free", spunToday ? Game.Text("SpinPrice/Price") : Game.Text("FreePrice/Text"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Calls RevenuePlayer directly with a chosen wheel item and skips the spin. Each row names the
    /// one counted field that must grow and by how much; every other counted field must stay the
    /// same.
    /// </summary>
    [Theory]
    [InlineData("Item2", "teleportBuffsAmount", 2)]
    [InlineData("Item4", "destroyCellBuffsAmount", 2)]
    [InlineData("Item5", "ressurectionBuffsAmount", 2)]
    [InlineData("Item7", "moveSpeedBuffsAmount", 1)]
    [InlineData("Item6", null, 0)] // a free spin: due at once
    [InlineData("Item8", null, 0)] // nothing
    public void WheelPrizerGrantsEachPrizeAndSavesIt(string item, string field, int gain)
    {
        string folder = Game.Boot();
        // Setting the next spin a day ahead means only Item6 can make it due, as checked below.
        Game.Data.nextSpinDate = DateTime.Now.AddDays(1);
        Game.Run("tap No", "tap WheelButton");
        string[] counted = { "Currency", "teleportBuffsAmount", "destroyCellBuffsAmount", "ressurectionBuffsAmount", "moveSpeedBuffsAmount" };
        Dictionary<string, int> before = counted.ToDictionary(f => f, f => (int)typeof(PlayerData).GetField(f).GetValue(Game.Data));
        Game.Get<WheelPrizer>("WheelPanel").RevenuePlayer(Game.Get<WheelItem>(item));
        // A short wait lets frames run before the save file is read.
        Game.Run("wait 0.02");
        GameData saved = Game.Saved(folder);
        foreach (string f in counted)
        {
            Assert.Equal(before[f] + (f == field ? gain : 0), (int)typeof(GameData).GetField(f).GetValue(saved));
        }
        Assert.Equal(item == "Item6", saved.nextSpinDate <= DateTime.Now);
        Assert.Equal(item == "Item8", Game.Shown("WonNothing"));
        Assert.Equal(item != "Item8", Game.Shown("RewardImage"));
        // No row names Currency, so the coins label must stay at its starting value in every case.
        Assert.Equal(before["Currency"] + (field == "Currency" ? gain : 0), int.Parse(Game.Text("Currency")));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Changing each option must apply it to GameManager, SoundManager and PlayerData and write it
    /// to the save. After a restart the controls must show the saved values.
    /// </summary>
    [Fact]
    public void OptionsAreAppliedAndSaved()
    {
        string folder = Game.Boot();
        Game.Run("tap No", "tap OptionsButton", "set ControlDropdown 1", "set SpeedSlider 2", "set MusicSlider 0.25", "set SoundSlider 0.5", "set AskForAdsToggle true");
        Assert.Equal((2, MobileControlType.Buttons, true), (GameManager.instance.speed, GameManager.instance.mobileControl, Game.Data.askForAds));
        // The sound slider sets both the eat effect's volume and SoundManager.SoundVolume to 0.5.
        Assert.Equal((0.25f, 0.5f, 0.5f), (SoundManager.instance.music.volume, SoundManager.instance.eat.volume, SoundManager.instance.SoundVolume));
        GameData saved = Game.Saved(folder);
        Assert.Equal((1, 2, 0.25f, 0.5f, true), (saved.mobileControlType, saved.GMSpeed, saved.MusicVolume, saved.SoundVolume, saved.askForAds));

        Host.Boot(folder);
        Game.Run("tap OptionsButton");
        string screen = Host.Show();
        // Each "Name = value" string is searched for in the text dump that Host.Show returns.
        foreach (string shown in new[] { "ControlDropdown = 1", "SpeedSlider = 2", "MusicSlider = 0.25", "SoundSlider = 0.5", "AskForAdsToggle = True" })
        {
            Assert.Contains(shown, screen);
        }
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// After the language is switched and the game restarted, Russian stays on. Every active
    /// localized text must equal its rus string. A second tap switches them all to eng without a
    /// restart.
    /// </summary>
    [Fact]
    public void LanguageButtonTurnsEveryTextToRussianAndBack()
    {
        string folder = Game.Boot();
        Game.Run("tap No", "tap OptionsButton", "tap LanguageButton");
        Host.Boot(folder);
        Game.Run("tap OptionsButton", "tap TutorialButton");
        // Where(t => t) uses Unity's object-to-bool conversion to drop objects that have no
        // TextLocalizer.
        List<TextLocalizer> texts = Engine.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<TextLocalizer>()).Where(t => t).ToList();
        Assert.True(texts.Count >= 15);
        Assert.All(texts, t => Assert.Equal(t.rus, t.GetComponent<Text>().text));
        Assert.Contains("[LanguageButton] Russian flag", Host.Show());
        Assert.Equal("Выход", Game.Text("QuitButton/Label"));

        Game.Run("tap LanguageButton");
        Assert.All(texts, t => Assert.Equal(t.eng, t.GetComponent<Text>().text));
        Assert.Contains("[LanguageButton] English flag", Host.Show());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// The tutorial has three pages. Previous from Page1 goes to Page3, Next from Page3 goes to
    /// Page1, and two Nexts from Page1 reach Page3.
    /// </summary>
    [Fact]
    public void TutorialPagesWrapAtBothEnds()
    {
        Game.Boot();
        Game.Run("tap No", "tap TutorialButton");
        TutorialShower tutorial = Game.Get<TutorialShower>("TutorialPanel");
        // Joining every active page name also catches more than one page being shown at once.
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

    /// <summary>
    /// No closes the quit panel without quitting; Yes sets Host.Quit.
    /// </summary>
    [Fact]
    public void QuitPanelAsksAndYesClosesTheApp()
    {
        Game.Boot();
        Game.Run("tap No", "tap QuitButton");
        Assert.Equal("Quit the game?", Game.Text("QuitPanel/Question"));
        Game.Run("tap No");
        Assert.False(Game.Shown("QuitPanel"));
        Assert.False(Host.Quit);
        Game.Run("tap QuitButton", "tap Yes");
        Assert.True(Host.Quit);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
