/*
 * Persistent singleton that maps skin ids to inspector-assigned objects: key 1 is the first enemy,
 * and keys 2 to 4 are snowflakes 0 to 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinsController : MonoBehaviour
{
    public static SkinsController instance;
    public Dictionary<int, GameObject> AnimatorsDict = new Dictionary<int, GameObject>();
    public GameObject[] snowflakes;
    public GameObject[] enemies;
    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        // Needs at least one enemy and three snowflakes assigned; otherwise indexing throws.
        AnimatorsDict.Add(1, enemies[0]);
        for (int i = 2; i <= 4; i++)
        {
            AnimatorsDict.Add(i, snowflakes[i-2]);
        }

    }
}
