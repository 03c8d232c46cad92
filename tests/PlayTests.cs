using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayTests
{
    static Vector2 PlayerAt { get { return GameManager.instance.Player.transform.position; } }

    [Fact]
    public void EveryShippedLevelBuildsAndTheCameraFollowsAndZooms()
    {
        Game.Boot();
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
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void MovingByButtonsJoystickAndSwipesEatsAndPassesPipes()
    {
        Game.Play(1,
            "P#......",
            ".c*se>.D");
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
}
