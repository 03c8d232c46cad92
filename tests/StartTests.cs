using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootMakesTheSaveAsksForTheCloudAndOpensLevelOneAsItsFileSays()
    {
        string folder = Game.Boot();
        Assert.True(File.Exists(Path.Combine(folder, "levelsdata.dat")));
        Assert.Contains("GPSAcceptionPanel", Host.Run("show"));

        Game.Run("tap MenuNavigation.AcceptGPGCloud false", "tap PlayButton", "tap Level1");
        Assert.DoesNotContain("GPSAcceptionPanel", Host.Run("show"));
        LevelCoords level = ScriptableObject.CreateInstance<LevelCoords>();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Application.dataPath, "Levels", "01 First steps.json")), level);
        Assert.Equal("Player", Game.At(level.playerPos.x, level.playerPos.y).tag);
        Assert.Equal("Door", Game.At(level.doorPos.x, level.doorPos.y).tag);
        foreach (Vector2 at in level.dropCoordList)
        {
            Assert.Equal("Drop", Game.At(at.x, at.y).tag);
        }
        foreach (Vector2 at in level.cloudCoordList)
        {
            Assert.Equal("Cloud", Game.At(at.x, at.y).tag);
        }
        Assert.Equal("Gem", Game.At(level.gemCoordList[0].x, level.gemCoordList[0].y).tag);
        Assert.Equal("Block", Game.At(level.blockCoordList[0].x, level.blockCoordList[0].y).tag);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
