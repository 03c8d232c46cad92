/*
 * Each test boots the game on a new folder and draws a small level as text rows through Game.Play
 * or Open. It drives the level with taps and waits in game time, then reads cells, positions,
 * gameplay variables and the saved player records. Rows are read top first, with (1,1) the
 * bottom-left cell. Every test ends by checking that the engine counted no exceptions during the
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Rules of the field beneath the gameplay jobs: cell neighbour maps, drop decisions, score and win
// records, the player's CanMove cases and the reach of explosions.
public class FieldRulesTests
{
    /// <summary>
    /// Reads the Cell of any grid key, including the ring just outside the drawn map (x 0 or
    /// width+1, y 0 or height+1) that the first test relies on.
    /// </summary>
    static Cell C(float x, float y) { return Game.Vars.cellsDict[new Vector2(x, y)].GetComponent<Cell>(); }

    static float PlayerX { get { return GameManager.instance.Player.transform.position.x; } }

    /// <summary>
    /// Null when the reference is missing or the object's bool test fails, as it does for a
    /// destroyed object.
    /// </summary>
    static string Tag(GameObject go) { return go ? go.tag : null; }

    // Plays the map as level 1 of a two-level list (the second a copy): after `before`, back to the
    // list, where `inList` runs, and level 1 is opened afresh.
    static void Open(Action before, string inList, int target, params string[] rows)
    {
        Game.Play(target, rows);
        string levels = Path.Combine(Application.dataPath, "Levels");
        // The copy gives a first win a next level to unlock.
        File.Copy(Path.Combine(levels, "01 Test.json"), Path.Combine(levels, "02 Next.json"));
        // `before` runs inside the first play-through, so a setting such as hardDrops is already
        // in place when level 1 is opened again at the end.
        if (before != null) before();
        Game.Run("tap MenuNavigation.BackToMenuAccept");
        // Runs while the list is shown, for example spending a skip on level 1 before it is
        // opened.
        if (inList != null) Game.Run(inList);
        Game.Run("tap Level1");
    }

    [Fact]
    public void CellsNameTheirNeighboursStopAtTheEdgeAndForgetObjectsThatLeave()
    {
        // Row y=3 holds cloud, star and ice at x 1 to 3; y=2 holds the eatable bomb and the player
        // at (2,2); y=1 holds block, terminal and door.
        Game.Play(0,
            "csi.",
            "eP..",
            "#TD.");
        Cell mid = C(2, 2);
        Assert.Equal(new[] { "Cloud", "Star", "Ice", "EatableBomb", null, "Block", "Terminal", "Door" }, new[] {
            Tag(mid.TopLeftNeighbour), Tag(mid.TopCenterNeighbour), Tag(mid.TopRightNeighbour), Tag(mid.LeftNeighbour),
            Tag(mid.RightNeighbour), Tag(mid.BottomLeftNeighbour), Tag(mid.BottomCenterNeighbour), Tag(mid.BottomRightNeighbour) });
        // With the 4 x 3 map the keys run 0 to 5 in x and 0 to 4 in y. The corners (0,0) and (5,4)
        // therefore have 3 neighbours, the edge cell (2,0) has 5 and an inner cell has 8.
        Assert.Equal((3, 5, 8, 3), (C(0, 0).cellNeighbourList.Count, C(2, 0).cellNeighbourList.Count, mid.cellNeighbourList.Count, C(5, 4).cellNeighbourList.Count));
        // A neighbour property gives the object on that cell, so the corner's top-right neighbour
        // is the block at (1,1).
        Assert.Equal(Game.At(1, 1), C(0, 0).TopRightNeighbour);
        Assert.Same(Game.Vars.cellsDict[new Vector2(3, 2)], mid.GetCellAt(3, 2));

        // The tongue pressed upward for 0.1 s empties (2,3), the star's cell. After that, the
        // player's top centre is null and the ice cell (3,3) has no entry left for cell (2,3).
        Game.Run("tap ButtonInput.TongueDown", "tap ButtonInput.VerticalDown 1");
        Host.Wait(0.1f);
        Game.Run("tap ButtonInput.VerticalUp", "tap ButtonInput.TongueUp");
        Host.Wait(1);
        Assert.Null(mid.TopCenterNeighbour);
        Assert.False(C(3, 3).neighObjDict.ContainsKey(C(2, 3).gameObject));
        // After one step right the player stands at (3,2). The old cell (2,2) is free, so (1,2)
        // has no right neighbour, and the player is (4,2)'s left neighbour and (3,3)'s bottom
        // neighbour.
        Game.Move("R");
        Assert.Null(C(1, 2).RightNeighbour);
        Assert.Equal(GameManager.instance.Player, C(4, 2).LeftNeighbour);
        Assert.Equal(GameManager.instance.Player, C(3, 3).BottomCenterNeighbour);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Over an empty (2,2) the drop falls one cell onto the block at (2,1). Over ice or another
    /// drop it rolls left to (1,2), resting on the block at (1,1). Over a block it stays, and with
    /// a cloud at (1,2) beside the ice no side is free, so it stays too.
    /// </summary>
    [Theory]
    [InlineData("..#D", 2, 2)]
    [InlineData(".i#D", 1, 2)]
    [InlineData(".o#D", 1, 2)]
    [InlineData(".##D", 2, 3)]
    [InlineData("ci#D", 2, 3)]
    public void ADropFallsIntoAFreeCellAndRollsOnlyOffASloopyObjectToAFreeSide(string middle, int x, int y)
    {
        // The drop starts at (2,3); (3,2) is a block in every case, so a roll can only go left.
        Game.Play(0, ".o..", middle, "##P.");
        GameObject drop = Game.At(2, 3);
        Host.Wait(1.5f);
        Assert.Equal(new Vector2(x, y), (Vector2)drop.transform.position);
        Assert.Equal(drop, Game.At(x, y));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithHardDropsADropUnderARollingDropWaitsUntilItHasRolled(bool hard)
    {
        // The upper drop sits at (2,3) on the lower drop at (2,2), which sits on ice at (2,1). A
        // block is at (1,3) and the player at (3,1).
        Open(() => GameManager.instance.hardDrops = hard, null, 0,
            "#o..",
            ".o.D",
            ".iP#");
        // The upper drop, drawn at (2,3), is read at (3,3) because it is already rolling right
        // into that cell. The lower one is read where it was drawn.
        GameObject upper = Game.At(3, 3), lower = Game.At(2, 2);
        Assert.True(upper.GetComponent<DropMovement>().isMoving);
        // Without hard drops the lower drop rolls off the ice at once; with them it waits while
        // the upper drop rolls, and it is moving by 0.3 s.
        Assert.Equal(!hard, lower.GetComponent<DropMovement>().isMoving);
        Host.Wait(0.3f);
        Assert.True(lower.GetComponent<DropMovement>().isMoving);
        Host.Wait(1);
        // The upper drop ends above the player at (3,2); the lower one rolls left and falls to
        // (1,1).
        Assert.Equal((new Vector2(3, 2), new Vector2(1, 1)), ((Vector2)upper.transform.position, (Vector2)lower.transform.position));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void WithHardDropsADropUnderThePlayerStillRollsAway()
    {
        // The player at (2,3) stands on the drop at (2,2), which sits on ice with blocks to its
        // right. The drop rolls left and falls to (1,1) despite hard drops.
        Open(() => GameManager.instance.hardDrops = true, null, 0,
            ".P.D",
            ".o##",
            ".i##");
        Host.Wait(1.5f);
        Assert.Equal("Drop", Tag(Game.At(1, 1)));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    // 7x1 field: 14 s average. Cloud 20 + star 500 + bomb 200 + one extra gem 100 - 6 turns x 2 = 808,
    // plus (14 - 2 s) x 10 when won at 2 s, or nothing when no time is left.
    [Theory]
    [InlineData(0f, 928)]
    [InlineData(20f, 808)]
    public void ScoreCountsTimeLeftCloudsExtraGemsBombsStarsLessTurns(float waitFirst, int score)
    {
        // Player at (1,1), then cloud, star, eatable bomb, two gems and the door at (7,1). With a
        // target of 1, the second gem is the extra one.
        Game.Play(1, "Pcse**D");
        Host.Wait(waitFirst);
        // Six presses of 0.4 s each; when waitFirst is 20, the 14 s average has already run out
        // before the walk starts.
        Game.Move("RRRRRR");
        Assert.Equal(GameState.Won, Game.Vars.gameState);
        Assert.Equal(score, Game.Vars.score);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Cheating buys gems and waits 3 s, which adds seconds and a higher cheatingLevel. Returns the
    /// same four values the level records keep.
    /// </summary>
    static (int, int, int, int) Win(string steps, bool cheat)
    {
        if (cheat)
        {
            Game.Run("tap BuffsController.BuyGems");
            Host.Wait(3);
        }
        Game.Move(steps);
        Assert.Equal(GameState.Won, Game.Vars.gameState);
        return (Game.Vars.score, Game.Vars.starsEatenAmount, Game.Vars.secondsPassed, Game.Vars.cheatingLevel);
    }

    /// <summary>
    /// Level 1's records, in the same order as Win's result.
    /// </summary>
    static (int, int, int, int) Record()
    {
        PlayerData p = PlayerData.instance;
        return (p.levelsScoreDict[1], p.levelsStarsDict[1], p.levelsTimeDict[1], p.levelsCheatDict[1]);
    }

    [Fact]
    public void ABetterWinReplacesTheRecordsAndAWorseOneKeepsThem()
    {
        // Star at (1,2), player at (1,1), door at (3,1). "RR" walks straight in, while "URDR"
        // detours over the star.
        Open(null, null, 0,
            "s..",
            "P.D");
        (int, int, int, int) worse = Win("RR", true);
        Assert.Equal(worse, Record());
        Game.Run("tap MenuNavigation.ReplayLevelConfirm");
        (int, int, int, int) better = Win("URDR", false);
        // The detour is better on all four: the star's points outweigh two extra turns, and it has
        // neither the 3 s wait nor the cheat.
        Assert.True(better.Item1 > worse.Item1 && better.Item2 > worse.Item2 && better.Item3 < worse.Item3 && better.Item4 < worse.Item4);
        Assert.Equal(better, Record());
        Game.Run("tap MenuNavigation.ReplayLevelConfirm");
        // Repeating the worse win scores as before but leaves the better record whole.
        Assert.Equal(worse, Win("RR", true));
        Assert.Equal(better, Record());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AFirstWinUnlocksTheNextLevelOrGivesBackASkipUsedOnIt(bool skippedFirst)
    {
        // A skip spent in the list takes the count from 2 to 1. The first win gives it back and
        // unlocks level 2, the copy made by Open.
        Open(null, skippedFirst ? "tap LevelOpener.SkipLevel" : null, 0, "P.D");
        Assert.Equal(skippedFirst ? 1 : 2, PlayerData.instance.levelSkips);
        Game.Move("RR");
        Assert.Equal(GameState.Won, Game.Vars.gameState);
        Assert.Equal(2, PlayerData.instance.levelSkips);
        Assert.Equal(new List<int> { 1, 2 }, PlayerData.instance.levelsUnlockedList);
        Assert.Equal(new List<int> { 1 }, PlayerData.instance.levelsCompletedList);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    // The player at (1,1) presses right for 0.16 s toward (2,1); a pipe passes two cells at double
    // speed (arriving after 0.32 s, like a step).
    [Theory]
    [InlineData("", "....", "P..D", 0, 1.5f, 2, false)]
    [InlineData("", "....", "Pc.D", 0, 1.5f, 2, false)]
    [InlineData("", "....", "P>.D", 0, 2f, 3, false)]
    [InlineData("", "....", "P>#D", 0, 1f, 1, false)]
    [InlineData("", "....", "P<.D", 0, 1f, 1, false)]
    [InlineData("", "....", "PD..", 1, 1f, 1, false)]
    [InlineData("UD", "....", "PD..", 0, 1.5f, 2, true)]
    [InlineData("", "....", "P#.D", 0, 1f, 1, false)]
    public void ThePlayerEntersEmptyConsumablePassablePipeAndOpenDoorCellsOnly(string first, string top, string bottom, int target, float halfway, int x, bool won)
    {
        Game.Play(target, top, bottom);
        // Only the open-door case takes first steps, "UD", which go up and come back to (1,1).
        Game.Move(first);
        Game.Run("tap ButtonInput.HorizontalDown 1");
        Host.Wait(0.16f);
        // At 0.16 s a plain step reads 1.5 and a pipe run reads 2. A refused move reads 1: a
        // right-to-left pipe, a block, a pipe whose exit is blocked, or the door at (2,1) while
        // one gem is still needed.
        Assert.Equal(halfway, PlayerX);
        Game.Run("tap ButtonInput.HorizontalUp");
        Host.Wait(0.3f);
        // By 0.46 s every move has ended, a step at (2,1) and a pipe run at (3,1). Only entering
        // the door with a target of 0 wins.
        Assert.Equal(new Vector2(x, 1), (Vector2)GameManager.instance.Player.transform.position);
        Assert.Equal(GameManager.instance.Player, Game.At(x, 1));
        Assert.Equal(won, Game.Vars.gameState == GameState.Won);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AnExplosionReachesTheEightNeighboursSparesBlocksAndChainsThroughBombs()
    {
        // Clouds at (1,4) to (3,4). Star, ice, distance bomb, eatable bomb and cloud on y=3. A
        // star at (2,2), a block at (3,2) and a cloud at (4,2). Terminal at (1,1), player at
        // (2,1), door at (5,1).
        Game.Play(0,
            "ccc..",
            "siBec",
            ".s#c.",
            "TP..D");
        // After the single press left, toward the terminal at (1,1), the distance bomb at (3,3)
        // clears its neighbours except the block at (3,2). The eatable bomb at (4,3) among them
        // goes off too and takes the cloud at (5,3).
        Game.Move("L");
        Host.Wait(2);
        foreach (Vector2 gone in new[] { new Vector2(2, 4), new Vector2(3, 4), new Vector2(2, 3), new Vector2(3, 3), new Vector2(4, 3),
            new Vector2(2, 2), new Vector2(4, 2), new Vector2(5, 3) })
        {
            Assert.Null(Game.At(gone.x, gone.y));
        }
        // The cloud at (1,4) and the star at (1,3) are two columns from the first bomb and
        // survive. Health stays 100 because the player's row is two below both bombs.
        Assert.Equal(("Cloud", "Star", "Block", "Terminal"), (Tag(Game.At(1, 4)), Tag(Game.At(1, 3)), Tag(Game.At(3, 2)), Tag(Game.At(1, 1))));
        Assert.Equal("100", Game.Vars.healthText.text);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    // The player eats a bomb, plants it at (2,1) and walks off it by the steps given before it goes off.
    [Theory]
    [InlineData("", "50")]
    [InlineData("R", "50")]
    [InlineData("RR", "100")]
    public void APlantedBombHurtsThePlayerOnItsCellOrBesideItOnly(string away, string health)
    {
        // From (2,1), "R" ends at (3,1), still beside the bomb, and "RR" ends at (4,1), out of
        // reach. A hit takes health from 100 to 50.
        Game.Play(0, "Pe...D");
        Game.Move("R");
        Game.Run("tap ButtonInput.PlantingDown");
        Host.Wait(0.1f);
        Game.Run("tap ButtonInput.PlantingUp");
        Host.Wait(0.6f);
        Game.Move(away);
        Host.Wait(2);
        Assert.Equal(health, Game.Vars.healthText.text);
        // No PlantedBomb object is left once the bomb has gone off.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PlantedBomb>());
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
