/*
 * Captures the current scene into a new LevelCoords and writes it as JSON to
 * Application.dataPath/Levels/levelName.json. SaveLevel, triggered by an on-screen button, runs in
 * a fixed order: create the instance, find tagged objects, copy rounded positions and settings,
 * compute the average time, then write. Each save starts from a fresh instance, so the lists do
 * not accumulate across presses.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelCreator : MonoBehaviour
{ 
    public Vector2 startFrom;
    public Vector2 endAt;
    public string levelName;
    public int targetGemsAmount;

     /// <summary>
     /// Filled by FulfillLevel and null until it runs.
     /// </summary>
     GameObject[] drops;
     GameObject[] gems;
     GameObject[] stars;
     GameObject[] clouds;
     GameObject[] thunderClouds;
     GameObject[] blocks;
     GameObject[] ice;
     GameObject[] lrPipes;
     GameObject[] tbPipes;
     GameObject[] rlPipes;
     GameObject[] btPipes;
     GameObject[] horPipes;
     GameObject[] verPipes;
     GameObject[] fourSidedPipes;
     GameObject[] droppingBombs;
     GameObject[] eatableBombs;
     GameObject[] distanceBombs;
     GameObject[] terminals;
     GameObject[] enemies;
     GameObject player;
     GameObject door;

    public LevelCoords level;

    private void OnGUI()
    {
        // OnGUI runs several times per frame, but GUI.Button returns true only for the click
        // event, so each click saves once.
        if (GUI.Button(new Rect(10, 10, 100, 30), "Do it"))
        {
            SaveLevel();
        }
    }
    public void SaveLevel()
    {
        // The order matters. AddAllCoords writes into level, so CreateLevel must run first, and
        // FulfillLevel must fill the arrays before AddAllCoords reads them.
        CreateLevel();
        FulfillLevel();
        AddAllCoords();
        // Runs after AddAllCoords has copied startFrom and endAt, which the formula reads.
        level.CountAverageSeconds();
        // WriteAllText replaces an existing file with the same name and requires the Levels folder
        // to already exist.
        System.IO.File.WriteAllText(Application.dataPath + "/Levels/" + levelName + ".json", JsonUtility.ToJson(level));
        Debug.Log(levelName + " saved");
    }

    public void CreateLevel()
    {
        level = ScriptableObject.CreateInstance<LevelCoords>();
    }

    public void FulfillLevel()
    {
        // FindGameObjectsWithTag returns only active objects, and Unity throws if a tag is not
        // defined in the project.
        drops = GameObject.FindGameObjectsWithTag("Drop");
        gems = GameObject.FindGameObjectsWithTag("Gem");
        stars = GameObject.FindGameObjectsWithTag("Star");
        clouds = GameObject.FindGameObjectsWithTag("Cloud");
        thunderClouds = GameObject.FindGameObjectsWithTag("ThunderableCloud");
        blocks = GameObject.FindGameObjectsWithTag("Block");
        ice = GameObject.FindGameObjectsWithTag("Ice");
        lrPipes = GameObject.FindGameObjectsWithTag("leftRightPipe");
        tbPipes = GameObject.FindGameObjectsWithTag("topBotPipe");
        rlPipes = GameObject.FindGameObjectsWithTag("rightLeftPipe");
        btPipes = GameObject.FindGameObjectsWithTag("botTopPipe");
        horPipes = GameObject.FindGameObjectsWithTag("horPipe");
        verPipes = GameObject.FindGameObjectsWithTag("verPipe");
        fourSidedPipes = GameObject.FindGameObjectsWithTag("4pipe");
        droppingBombs = GameObject.FindGameObjectsWithTag("DroppingBomb");
        eatableBombs = GameObject.FindGameObjectsWithTag("EatableBomb");
        distanceBombs = GameObject.FindGameObjectsWithTag("DistanceBomb");
        terminals = GameObject.FindGameObjectsWithTag("Terminal");
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        // A single-object lookup. AddAllCoords reads player and door directly, so the scene needs
        // one object tagged Player and one tagged Door.
        player = GameObject.FindGameObjectWithTag("Player");
        door = GameObject.FindGameObjectWithTag("Door");
    }

    public void AddAllCoords()
    {
        // Each list receives positions in the order FindGameObjectsWithTag returned them.
        AddCoords(drops, ref level.dropCoordList);
        AddCoords(gems, ref level.gemCoordList);
        AddCoords(stars, ref level.starsCoordList);
        AddCoords(clouds, ref level.cloudCoordList);
        AddCoords(thunderClouds, ref level.thunderCloudCoordList);
        AddCoords(blocks, ref level.blockCoordList);
        AddCoords(ice, ref level.iceCoordList);
        AddCoords(lrPipes, ref level.leftToRightPipeCoordList);
        AddCoords(tbPipes, ref level.topToBottomPipeCoordList);
        AddCoords(rlPipes, ref level.rightToLeftPipeCoordList);
        AddCoords(btPipes, ref level.bottomToTopPipeCoordList);
        AddCoords(horPipes, ref level.horizontalPipeCoordList);
        AddCoords(verPipes, ref level.verticalPipeCoordList);
        AddCoords(fourSidedPipes, ref level.fourSidedPipeCoordList);
        AddCoords(droppingBombs, ref level.droppingBombCoordList);
        AddCoords(eatableBombs, ref level.eatableBombCoordList);
        AddCoords(distanceBombs, ref level.distanceBombCoordList);
        AddCoords(terminals, ref level.terminalCoordList);
        AddCoords(enemies, ref level.enemiesCoordList);
        // Mathf.Round sends halves to the even integer, so 2.5 becomes 2 and 3.5 becomes 4.
        level.playerPos = RoundedPosition(player.transform.position);
        level.doorPos = RoundedPosition(door.transform.position);
        level.targetGemsAmount = targetGemsAmount;
        level.START_FROM_VECTOR = startFrom;
        level.END_AT_VECTOR = endAt;
    }

    private void AddCoords(GameObject[] gameObj, ref List<Vector2> coordList)
    {
        foreach (GameObject obj in gameObj)
        {
            coordList.Add(RoundedPosition(obj.transform.position));
        }
    }

    /// <summary>
    /// The Vector3 argument converts implicitly, dropping z, so only x and y are rounded.
    /// </summary>
    private Vector2 RoundedPosition(Vector2 v)
    {
        return new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
    }
}
