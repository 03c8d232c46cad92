/*
 * ScriptableObject holding one level layout: grid coordinates for each kind of object, the player
 * and door positions, the gem target, and the START/END corners. LevelCreator fills an instance
 * from the scene and serialises it with JsonUtility.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelCoords : ScriptableObject
{
    /// <summary>
    /// Derived by CountAverageSeconds from the two corner vectors.
    /// </summary>
    public int averageSecondsToComplete;
    public Vector2 START_FROM_VECTOR;
    public Vector2 END_AT_VECTOR;
    public Vector2 playerPos;
    public Vector2 doorPos;
    public int targetGemsAmount;

    /// <summary>
    /// Created empty so LevelCreator can append to each list. Entries are positions rounded to
    /// whole grid cells.
    /// </summary>
    public List<Vector2> dropCoordList = new List<Vector2>();
    public List<Vector2> gemCoordList = new List<Vector2>();
    public List<Vector2> cloudCoordList = new List<Vector2>();
    public List<Vector2> thunderCloudCoordList = new List<Vector2>();
    public List<Vector2> blockCoordList = new List<Vector2>();
    public List<Vector2> iceCoordList = new List<Vector2>();
    public List<Vector2> starsCoordList = new List<Vector2>();
    public List<Vector2> leftToRightPipeCoordList = new List<Vector2>();
    public List<Vector2> topToBottomPipeCoordList = new List<Vector2>();
    public List<Vector2> rightToLeftPipeCoordList = new List<Vector2>();
    public List<Vector2> bottomToTopPipeCoordList = new List<Vector2>();
    public List<Vector2> horizontalPipeCoordList = new List<Vector2>();
    public List<Vector2> verticalPipeCoordList = new List<Vector2>();
    public List<Vector2> fourSidedPipeCoordList = new List<Vector2>();
    public List<Vector2> droppingBombCoordList = new List<Vector2>();
    public List<Vector2> eatableBombCoordList = new List<Vector2>();
    public List<Vector2> distanceBombCoordList = new List<Vector2>();
    public List<Vector2> terminalCoordList = new List<Vector2>();
    public List<Vector2> enemiesCoordList = new List<Vector2>();


    public void CountAverageSeconds()
    {
        // Counts cells in the inclusive rectangle and allows 2 seconds for each. From (0,0) to
        // (4,2) that is 5 × 3 × 2 = 30. Abs makes the corner order irrelevant, and the int cast
        // truncates any fraction.
        averageSecondsToComplete = (int)((Mathf.Abs(START_FROM_VECTOR.x - END_AT_VECTOR.x)+1) * (Mathf.Abs(START_FROM_VECTOR.y - END_AT_VECTOR.y) + 1) * 2);
    }
}
