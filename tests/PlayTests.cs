/*
 * Plays levels by script and checks movement, eating, hazards, bombs, buffs, winning and scene
 * flow. Game.Play builds a level from a number and rows of map characters. Game.Move takes a
 * string of direction letters, Game.At(x, y) returns a cell's object or null, and Host.Wait
 * advances game time. State is read back through Game.Vars, PlayerData.instance and
 * GameManager.instance, and every test ends by asserting that no exception was raised.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Converting the transform's Vector3 to a Vector2 drops z, so the position can be compared
    /// against grid cells such as (1, 1).
    /// </summary>
    static Vector2 PlayerAt { get { return GameManager.instance.Player.transform.position; } }

    /// <summary>
    /// Opens each of the three levels and checks 80 cells with the player at (1, 1). In level 1 it
    /// then moves right and checks that the camera follows at size 2. After the screen is set to
    /// 1280x720 and the level reopened, it checks size 4 centred at (4.5, 3.5).
    /// </summary>
    [Fact]
    public void EveryShippedLevelBuildsAndTheCameraFollowsAndZooms()
    {
        Game.Boot();
        // The default 2 skips, used twice, unlock levels 2 and 3 so the loop can open all three.
        Game.Run("tap MenuNavigation.AcceptGPGCloud false", "tap PlayButton", "tap LevelOpener.SkipLevel", "tap LevelOpener.SkipLevel");
        for (int n = 3; n >= 1; n--)
        {
            Game.Run("tap Level" + n);
            Assert.Equal(80, Game.Vars.cellsDict.Count);
            Assert.Equal(GameManager.instance.Player, Game.At(1, 1));
            Game.Run("tap MenuNavigation.BackToMenuAccept");
        }
        Game.Run("tap Level1", "set CameraSlider 0");
        Game.Move("RRRRRRR");
        Host.Wait(3);
        Camera cam = Camera.main;
        Assert.Equal(2, cam.orthographicSize);
        Assert.InRange(cam.transform.position.x, 7.4f, 8.375f);
        Assert.InRange(cam.transform.position.y, 1.5f, 1.6f);
        (Screen.width, Screen.height) = (1280, 720);
        Game.Run("tap MenuNavigation.BackToMenuAccept", "tap Level1");
        Host.Wait(1);
        cam = Camera.main;
        Assert.Equal((4f, 4.5f, 3.5f), (cam.orthographicSize, cam.transform.position.x, cam.transform.position.y));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Moves first with held buttons, then by dragging the joystick, then by swipes after switching
    /// the control type to 0 in the pause menu. Along the way one of each pickup must be eaten, the
    /// door opened and the level won.
    /// </summary>
    [Fact]
    public void MovingByButtonsJoystickAndSwipesEatsAndPassesPipes()
    {
        Game.Play(1,
            "P#......",
            ".c*se>.D");
        // A Down call holds an axis and the matching Up call releases it, so the hold lasts the
        // 0.1 seconds waited in between.
        Game.Run("tap ButtonInput.HorizontalDown 1", "tap ButtonInput.VerticalDown -1");
        Host.Wait(0.1f);
        Game.Run("tap ButtonInput.HorizontalUp", "tap ButtonInput.VerticalUp");
        Host.Wait(0.3f);
        Assert.Equal(new Vector2(1, 1), PlayerAt);
        Game.Move("R");
        Game.Run("drag 100 0");
        Host.Wait(0.1f);
        Game.Run("release");
        Host.Wait(0.3f);
        Assert.True(Game.Vars.doorOpen);
        Game.Run("tap ButtonInput.Pause", "set ControlDropdown 0", "tap ButtonInput.Pause");
        foreach (int step in new[] { 1, 2, 3, 4 })
        {
            Game.Run("swipe 200 0");
            Host.Wait(0.4f);
        }
        Assert.Equal((1, 1, 1, 1), (Game.Vars.cloudsEatenAmount, Game.Vars.gemsEatenAmount, Game.Vars.starsEatenAmount, Game.Vars.bombsEatenAmount));
        Assert.Equal((1, 1, 1), (SoundManager.instance.gemPickUp.playCount, SoundManager.instance.starPickUp.playCount, SoundManager.instance.squeeze.playCount));
        Assert.Equal(GameState.Won, Game.Vars.gameState);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Checks health after a move down, the player's cell after a move right, and where the drops,
    /// the gem and the cleared cells end up. It also checks that no DroppingBomb object is left.
    /// </summary>
    [Fact]
    public void DropsArePushedFallRollOffAndHurtWhileADroppingBombExplodesOnLanding()
    {
        Game.Play(0,
            "..D..*.b",
            "o.......",
            "P...o#..",
            ".o..i..c");
        Game.Move("D");
        Host.Wait(0.5f);
        Assert.Equal("50", Game.Vars.healthText.text);
        Game.Move("R");
        Host.Wait(2);
        Assert.Equal(new Vector2(2, 1), PlayerAt);
        foreach (Vector2 at in new[] { new Vector2(1, 1), new Vector2(3, 1), new Vector2(4, 1) })
        {
            Assert.Equal("Drop", Game.At(at.x, at.y).tag);
        }
        Assert.Equal("Gem", Game.At(6, 3).tag);
        Assert.Null(Game.At(8, 1));
        Assert.Null(Game.At(8, 2));
        Assert.Empty(Object.FindObjectsOfType<DroppingBomb>());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// The tongue must eat a gem on each side while the player stays at (2, 1). It is used once
    /// with buttons and once with a stationary touch followed by a swipe.
    /// </summary>
    [Fact]
    public void TheTongueEatsANeighbourWithoutMoving()
    {
        Game.Play(1, "*P*D");
        Game.Run("tap ButtonInput.TongueDown", "tap ButtonInput.HorizontalDown -1");
        Host.Wait(0.1f);
        Game.Run("tap ButtonInput.HorizontalUp", "tap ButtonInput.TongueUp");
        Host.Wait(0.5f);
        Game.Run("tap ButtonInput.Pause", "set ControlDropdown 0", "tap ButtonInput.Pause", "tap ButtonInput.TongueDown");
        // One frame runs with a single stationary touch before the swipe arrives.
        Input.SetTouches(new Touch { phase = TouchPhase.Stationary });
        Engine.Frame();
        Game.Run("swipe 200 0", "tap ButtonInput.TongueUp");
        Host.Wait(0.5f);
        Assert.Equal(new Vector2(2, 1), PlayerAt);
        Assert.Equal(2, Game.Vars.gemsEatenAmount);
        Assert.Equal((null, null), (Game.At(1, 1), Game.At(3, 1)));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Picking up a bomb shows 1, and planting it uses it up. The explosion clears three cells in
    /// row 2 and takes health to 50. Reaching the terminal then removes the DistanceBomb at (6, 2).
    /// </summary>
    [Fact]
    public void APlantedBombExplodesChainsHurtsAndATerminalSetsOffDistanceBombs()
    {
        Game.Play(0,
            "icB..B..D",
            "Pe......T");
        Game.Move("R");
        Assert.Equal("1", Game.Vars.eatableBombsAmount.text);
        Game.Run("tap ButtonInput.PlantingDown");
        Host.Wait(0.1f);
        Game.Run("tap ButtonInput.PlantingUp");
        Host.Wait(0.6f);
        Game.Move("RR");
        Host.Wait(1.5f);
        Assert.Equal(("0", "50"), (Game.Vars.eatableBombsAmount.text, Game.Vars.healthText.text));
        Assert.Null(Game.At(1, 2));
        Assert.Null(Game.At(2, 2));
        Assert.Null(Game.At(3, 2));
        Assert.Equal("DistanceBomb", Game.At(6, 2).tag);
        Game.Move("RRRRR");
        Host.Wait(1);
        Assert.Null(Game.At(6, 2));
        Assert.Equal(new Vector2(8, 1), PlayerAt);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Runs up to 500 frames, stopping as soon as the condition holds, then asserts it. If the
    /// condition is already true, no frame runs; if it is still false after 500 frames, the test
    /// fails.
    /// </summary>
    static void WaitFor(System.Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Engine.Frame();
        }
        Assert.True(condition());
    }

    // An enemy crawling along the wall to bite is the resurrection test's start.
    [Fact]
    public void ThunderHurtsAndACalmCloudIsEaten()
    {
        // While the cloud is not consumable, moving into it costs health (50 left) and the player
        // stays at (1, 1). Once it turns consumable, the move succeeds and the cloud object is
        // deactivated.
        Game.Play(0, "Pt.D");
        GameObject cloud = Game.At(2, 1);
        WaitFor(() => !cloud.GetComponent<BaseObject>().consumable);
        Game.Move("R");
        Assert.Equal("50", Game.Vars.healthText.text);
        Assert.Equal(new Vector2(1, 1), PlayerAt);
        WaitFor(() => cloud.GetComponent<BaseObject>().consumable);
        Game.Move("R");
        Assert.Equal(new Vector2(2, 1), PlayerAt);
        Assert.False(cloud.activeSelf);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Clears level 1 by a fixed path. The win screen must show the score, the time as 0:ss, 0%
    /// cheating and one star, and the save must hold the unlock, the completion and the records.
    /// </summary>
    [Fact]
    public void WinningShowsTheCountedScoreKeepsTheRecordsAndUnlocksTheNextLevel()
    {
        string folder = Game.Boot();
        Game.Run("tap No", "tap PlayButton", "tap Level1");
        Game.Move("RRRRRRRUUULLL");
        Host.Wait(0.4f);
        Game.Move("LLLLUURRRRRR");
        Assert.True(Game.Vars.doorOpen);
        Game.Move("R");
        Host.Wait(3);
        string screen = Host.Show();
        int score = Game.Vars.score;
        Assert.Contains("Score: " + score, screen);
        Assert.Contains("Time: 0:" + Game.Vars.secondsPassed.ToString("00"), screen);
        Assert.Contains("Cheating: 0%", screen);
        Assert.Contains("Star1: star", screen);
        // The level records are read straight from levelsdata.dat in the boot folder.
        GameData saved = GameData.FromBytes(System.IO.File.ReadAllBytes(folder + "/levelsdata.dat"));
        Assert.Equal(new List<int> { 1, 2 }, saved.levelsUnlockedList);
        Assert.Equal(new List<int> { 1 }, saved.levelsCompletedList);
        Assert.Equal((score, 1, 0), (saved.levelsScoreDict[1], saved.levelsStarsDict[1], saved.levelsCheat[1]));
        Assert.Equal(Game.Vars.secondsPassed, saved.levelsTime[1]);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// When health runs out, the resurrection panel appears and the game pauses. A buff restores
    /// 100 health, leaves 2 buffs and unpauses. With no buffs, Yes shows one ad and restores
    /// health. No leads to the lose panel. After a replay with askForAds on, accepting and then
    /// closing the ad also ends on the lose panel.
    /// </summary>
    [Fact]
    public void AtNoHealthAResurrectionByBuffOrVideoOrTheLosePanel()
    {
        Game.Play(0,
            "...#.",
            "P...E",
            "D####");
        BuffsController buffs = Game.Vars.buffs;
        WaitFor(() => buffs.ressurectionPanel.activeSelf);
        Assert.True(GameManager.instance.paused);
        Game.Run("tap BuffsController.Ressurect true");
        Assert.Equal(("100", 2, false), (Game.Vars.healthText.text, PlayerData.instance.ressurectionBuffsAmount, GameManager.instance.paused));
        PlayerData.instance.ressurectionBuffsAmount = 0;
        WaitFor(() => buffs.ressurectionPanel.activeSelf);
        Game.Run("tap Yes");
        Assert.Equal(("100", 0, 1), (Game.Vars.healthText.text, PlayerData.instance.ressurectionBuffsAmount, AppodealAds.Unity.Api.Appodeal.ShowCount));
        WaitFor(() => buffs.ressurectionPanel.activeSelf);
        Game.Run("tap No");
        Assert.True(Game.Vars.losePanel.activeSelf);
        PlayerData.instance.askForAds = true;
        Game.Run("tap ReplayButton");
        WaitFor(() => Game.Vars.buffs.ressurectionPanel.activeSelf);
        PlayerData.instance.ressurectionBuffsAmount = 0;
        Game.Run("tap Yes", "tap CloseAdd");
        Assert.True(Game.Vars.losePanel.activeSelf);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Uses a teleport and a cell removal, each leaving 2 of its kind, then a speed buff and a gem
    /// purchase. With none left, TPButton gives one teleport and opens its panel while askForAds is
    /// off. Once askForAds is on, it offers a video instead, and agreeing grants the teleport.
    /// BuffsToggle hides the counts.
    /// </summary>
    [Fact]
    public void BuffsTeleportRemoveSpeedUpAndBuyGemsOrOfferAVideo()
    {
        Game.Play(5, "P.....c.D");
        Game.Run("tap BuffsController.TPButton", "click 4 1", "click 5 1", "tap BuffsController.AcceptTP", "tap BuffsController.TPButton");
        Assert.Equal((new Vector2(4, 1), 2, "2"), (PlayerAt, PlayerData.instance.teleportBuffsAmount, Game.Vars.buffs.tpsNumber.text));
        Game.Run("tap BuffsController.CRButton", "click 7 1", "tap BuffsController.AcceptCR", "tap BuffsController.CRButton");
        Host.Wait(0.1f);
        Assert.Equal((null, 2, "2"), (Game.At(7, 1), PlayerData.instance.destroyCellBuffsAmount, Game.Vars.buffs.crsNumber.text));
        Game.Run("tap BuffsController.MSButton true", "tap BuffsController.MSAcceptButton", "tap BuffsController.AddGemButton", "tap BuffsController.BuyGems");
        // Currency 20 is the starting 25 less the 5 shown as msCostText, and the gems label
        // becomes "3/5".
        Assert.Equal((1, 20, "5", "3/5"), (PlayerData.instance.moveSpeedBuffsAmount, PlayerData.instance.Currency, Game.Vars.buffs.msCostText.text, Game.Vars.gemsText.text));
        Assert.Equal(80, Game.Vars.cheatingLevel);

        PlayerData.instance.teleportBuffsAmount = 0;
        Game.Run("tap BuffsController.TPButton");
        Assert.Equal((1, true), (PlayerData.instance.teleportBuffsAmount, Game.Vars.buffs.tpPanel.activeSelf));
        Game.Run("tap BuffsController.TPButton", "tap ButtonInput.Pause", "set AskForAdsToggle true", "tap ButtonInput.Pause");
        PlayerData.instance.teleportBuffsAmount = 0;
        Game.Run("tap BuffsController.TPButton");
        Assert.Equal((0, true), (PlayerData.instance.teleportBuffsAmount, Game.Vars.buffs.addOfferPanel.activeSelf));
        Game.Run("tap agreeAddButton");
        Assert.Equal((1, false), (PlayerData.instance.teleportBuffsAmount, Game.Vars.buffs.addOfferPanel.activeSelf));
        Game.Run("tap BuffsToggle");
        Assert.Contains("[BuffsToggle] Show buffs", Host.Show());
        Assert.False(Game.Vars.buffs.tpsNumber.gameObject.activeInHierarchy);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Pause toggles on and off. Coins and teleports spent inside a level are restored when the
    /// level is replayed or left through the menu: 25 coins and 3 teleports again. After a win the
    /// spending stays, leaving 20. Level 3 offers no next level, while winning level 1 moves on to
    /// level 2 with the player at (1, 1).
    /// </summary>
    [Fact]
    public void PauseReplayBackAndNextLevel()
    {
        Game.Boot();
        Game.Run("tap No", "tap PlayButton", "tap Level1", "tap ButtonInput.Pause");
        Assert.True(GameManager.instance.paused);
        Assert.Contains("PausePanel", Host.Show());
        Game.Run("tap ButtonInput.Pause");
        Assert.False(GameManager.instance.paused);
        Game.Run("tap BuffsController.AddGemButton", "tap BuffsController.BuyGems", "tap BuffsController.TPButton", "click 1 4", "tap BuffsController.AcceptTP");
        Assert.Equal((20, 2), (PlayerData.instance.Currency, PlayerData.instance.teleportBuffsAmount));
        Game.Run("tap MenuNavigation.ReplayLevelConfirm");
        Assert.Equal(("PlayScene2", 25, 3), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, PlayerData.instance.Currency, PlayerData.instance.teleportBuffsAmount));
        Game.Run("tap BuffsController.AddGemButton", "tap BuffsController.BuyGems", "tap MenuNavigation.BackToMenuAccept");
        Assert.Equal(("Levels", 25), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, PlayerData.instance.Currency));

        Game.Run("tap Level1", "tap BuffsController.AddGemButton", "tap BuffsController.BuyGems");
        // GameWon is called directly, so the level does not have to be played.
        Game.Vars.GameWon();
        Game.Run("tap MenuNavigation.BackToMenuAccept");
        Assert.Equal(20, PlayerData.instance.Currency);
        Game.Run("tap SkipButton", "tap Level3");
        Game.Vars.GameWon();
        Game.Run("tap NextLevelButton");
        Assert.Contains("[NextLevelButton] (off)", Host.Show());
        Game.Run("tap MenuNavigation.BackToMenuAccept", "tap Level1");
        Game.Vars.GameWon();
        Game.Run("tap NextLevelButton");
        Assert.Equal(2, FieldCeller.fieldInstance.levelNumber);
        Assert.Equal(new Vector2(1, 1), PlayerAt);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
