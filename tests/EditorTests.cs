/*
 * Builds a level with the editor tool and follows it all the way to play. Tagged objects placed in
 * the scene are saved by the LevelCreator's "Do it" button as a JSON file under Levels. The file
 * is read back into a LevelCoords and shown by an opener, whose output is caught from standard
 * error. The test then opens the saved level from the level list as Level1 and walks the player
 * over its gem.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class EditorTests
{
    [Fact]
    public void DoItSavesTheTaggedObjectsAsALevelTheListOffers()
    {
        string folder = Game.Boot();
        // The level file is read back from folder/Levels, so dataPath and that folder are set up
        // before the button is pressed.
        Application.dataPath = folder;
        Directory.CreateDirectory(Path.Combine(folder, "Levels"));
        GameObject root = new GameObject("Editor");
        LevelCreator creator = root.AddComponent<LevelCreator>();
        creator.levelName = "01 Made";
        creator.startFrom = new Vector2(1, 1);
        creator.endAt = new Vector2(4, 3);
        creator.targetGemsAmount = 1;
        foreach (var (tag, x, y) in new[] { ("Player", 1, 1), ("Door", 4, 1), ("Gem", 2.9f, 1.1f), ("Cloud", 2, 2), ("4pipe", 3, 3) })
        {
            GameObject go = new GameObject(tag) { tag = tag };
            go.transform.position = new Vector2(x, y);
        }
        Game.Run("gui Do it");

        LevelCoords level = ScriptableObject.CreateInstance<LevelCoords>();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(folder, "Levels", "01 Made.json")), level);
        Assert.Equal(new Vector2(1, 1), level.playerPos);
        Assert.Equal(new Vector2(4, 1), level.doorPos);
        // The gem placed off the grid at (2.9, 1.1) is stored as its nearest cell, (3,1).
        Assert.Equal(new List<Vector2> { new Vector2(3, 1) }, level.gemCoordList);
        Assert.Equal(new List<Vector2> { new Vector2(2, 2) }, level.cloudCoordList);
        Assert.Equal(new List<Vector2> { new Vector2(3, 3) }, level.fourSidedPipeCoordList);
        // 24 s for the 4 x 3 field between startFrom and endAt, twelve cells, which matches the 14
        // s the score test gives a 7 x 1 field.
        Assert.Equal(24, level.averageSecondsToComplete);

        StringWriter log = new StringWriter();
        TextWriter error = System.Console.Error;
        // Show writes to standard error, so that stream is captured, and the real one is restored
        // before asserting; the cloud's cell (2,2) appears in it with two decimals.
        System.Console.SetError(log);
        new GameObject("Opener").AddComponent<OpenerTest>().level = level;
        Game.Run("gui Show");
        System.Console.SetError(error);
        Assert.Contains("(2.00, 2.00)", log.ToString());

        // Holding right for 1.2 s from the player's (1,1) passes over the gem that was saved at
        // (3,1).
        Game.Run("tap MenuNavigation.AcceptGPGCloud false", "tap MenuNavigation.OpenScene Levels", "tap Level1", "tap ButtonInput.HorizontalDown 1");
        Host.Wait(1.2f);
        Assert.Equal(1, FieldCeller.fieldInstance.gameplayVars.gemsEatenAmount);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
