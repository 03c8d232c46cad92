/*
 * Maps the neighbour cell a pipe is entered from to the neighbour cell it leads out to, with one
 * entry per enabled direction flag. Cells are looked up in the current cell's cellNeighDict by
 * position offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pipe : MonoBehaviour
{
    public bool lr; // 1<->2
    public bool tb; // 3<->4
    public bool rl; // 2<->1
    public bool bt; // 4<->3

    BaseObject baseobj;

    public Dictionary<GameObject, GameObject> inOutDict = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Must run after pCClass is set; a second call adds the same keys again, and Dictionary.Add
    /// throws on duplicate keys.
    /// </summary>
    public void GetDestinations()
    {
        baseobj = GetComponent<BaseObject>();
        Vector2 p = baseobj.pCClass.pos;
        if(lr)
        {
            inOutDict.Add(baseobj.pCClass.cellNeighDict[p + new Vector2(-1, 0)], baseobj.pCClass.cellNeighDict[p + new Vector2(1, 0)]);
        }
        if (tb)
        {
            inOutDict.Add(baseobj.pCClass.cellNeighDict[p + new Vector2(0, 1)], baseobj.pCClass.cellNeighDict[p + new Vector2(0, -1)]);
        }
        if (rl)
        {
            inOutDict.Add(baseobj.pCClass.cellNeighDict[p + new Vector2(1, 0)], baseobj.pCClass.cellNeighDict[p + new Vector2(-1, 0)]);
        }
        if (bt)
        {
            inOutDict.Add(baseobj.pCClass.cellNeighDict[p + new Vector2(0, -1)], baseobj.pCClass.cellNeighDict[p + new Vector2(0, 1)]);
        }
    }
}
