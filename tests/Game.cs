using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game through the start program on a fresh data folder, and plays levels drawn as maps;
// reads the save file and what a named object shows.
static class Game
{
    /// <summary>
    /// Each map character other than P, D and '.' names the LevelCoords list field that receives
    /// the cell. A character missing here makes Play throw KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<char, string> Lists = new Dictionary<char, string>
    {
        { 'o', "dropCoordList" }, { '*', "gemCoordList" }, { 'c', "cloudCoordList" }, { 't', "thunderCloudCoordList" },
        { '#', "blockCoordList" }, { 'i', "iceCoordList" }, { 's', "starsCoordList" }, { '>', "leftToRightPipeCoordList" },
        { 'v', "topToBottomPipeCoordList" }, { '<', "rightToLeftPipeCoordList" }, { '^', "bottomToTopPipeCoordList" },
        { '-', "horizontalPipeCoordList" }, { '|', "verticalPipeCoordList" }, { '+', "fourSidedPipeCoordList" },
        { 'b', "droppingBombCoordList" }, { 'e', "eatableBombCoordList" }, { 'B', "distanceBombCoordList" },
        { 'T', "terminalCoordList" }, { 'E', "enemiesCoordList" }
    };

    public static string Boot()
    {
        // A new GUID folder each time, so no save or level file from an earlier test is seen.
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Host.Boot(folder);
        return folder;
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            string output = Host.Run(command);
            // Stops at the first command whose output starts with "error" and puts the command and
            // output in the failure message; later commands are not run.
            Assert.False(output.StartsWith("error"), command + ": " + output);
        }
    }

    // Boots and opens a one-level list whose level is the map (top row first, bottom-left cell (1,1)).
    public static void Play(int targetGems, params string[] rows)
    {
        string folder = Boot();
        LevelCoords level = ScriptableObject.CreateInstance<LevelCoords>();
        level.START_FROM_VECTOR = new Vector2(1, 1);
        // The size comes from the first row's length and the row count. For example, rows "csi.",
        // "eP.." and "#TD." give END_AT_VECTOR (4,3).
        level.END_AT_VECTOR = new Vector2(rows[0].Length, rows.Length);
        level.targetGemsAmount = targetGems;
        // Called once both bounds are set, before any object cell is added.
        level.CountAverageSeconds();
        for (int r = 0; r < rows.Length; r++)
        {
            for (int i = 0; i < rows[r].Length; i++)
            {
                // Row r counts from the top, so with 3 rows row 0 is y = 3 and the last row is y =
                // 1; column i is x = i + 1.
                Vector2 at = new Vector2(i + 1, rows.Length - r);
                char c = rows[r][i];
                // A second P or D replaces the first.
                if (c == 'P')
                {
                    level.playerPos = at;
                }
                else if (c == 'D')
                {
                    level.doorPos = at;
                }
                else if (c != '.')
                {
                    ((List<Vector2>)typeof(LevelCoords).GetField(Lists[c]).GetValue(level)).Add(at);
                }
            }
        }
        Application.dataPath = folder;
        Directory.CreateDirectory(Path.Combine(folder, "Levels"));
        // Written to Levels/01 Test.json under the booted folder, which the list then offers as
        // Level1.
        File.WriteAllText(Path.Combine(folder, "Levels", "01 Test.json"), JsonUtility.ToJson(level));
        // Answers the cloud prompt with false, opens the level list and starts the first level.
        Run("tap MenuNavigation.AcceptGPGCloud false", "tap MenuNavigation.OpenScene Levels", "tap Level1");
    }

    // One step a letter (R, L, U, D) by the control buttons: pressed for 0.1 s, then 0.3 s to arrive.
    public static void Move(string steps)
    {
        foreach (char step in steps)
        {
            // R and L use the horizontal axis and any other letter the vertical. R and U press +1
            // and every other letter presses -1, so an unknown letter moves like D.
            string axis = step == 'R' || step == 'L' ? "Horizontal" : "Vertical";
            Run("tap ButtonInput." + axis + "Down " + (step == 'R' || step == 'U' ? "1" : "-1"));
            Host.Wait(0.1f);
            Run("tap ButtonInput." + axis + "Up");
            // Each step takes 0.4 s in all, longer than the 0.32 s a step needs to arrive, so each
            // step has ended before the next press.
            Host.Wait(0.3f);
        }
    }

    public static GameObject At(float x, float y)
    {
        // Null for an empty cell; a key outside the cell dictionary throws KeyNotFoundException.
        return FieldCeller.fieldInstance.gameplayVars.cellsDict[new Vector2(x, y)].GetComponent<Cell>().isTakenBy;
    }

    public static GamePlayVariables Vars { get { return FieldCeller.fieldInstance.gameplayVars; } }

    public static PlayerData Data => PlayerData.instance;

    /// <summary>
    /// Decodes the save file levelsdata.dat in the given boot folder.
    /// </summary>
    public static GameData Saved(string folder) => GameData.FromBytes(File.ReadAllBytes(Path.Combine(folder, "levelsdata.dat")));

    public static string Status() => StatusBar.instance.GetComponent<Text>().text;

    public static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    public static string Text(string name) => Get<Text>(name).text;

    /// <summary>
    /// True when GameObject.Find returns an object, through the GameObject's bool conversion.
    /// </summary>
    public static bool Shown(string name) => GameObject.Find(name);

    // Forgets the sign-in and the store that the Google Play and billing stand-ins keep for the whole process.
    public static void ForgetServices()
    {
        // Clears the static sign-in instance and both store fields by reflection, so the next boot
        // starts without the sign-in or store kept from an earlier test.
        typeof(GooglePlayGames.PlayGamesPlatform).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            typeof(IAPController).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
