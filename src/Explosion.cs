/*
 * Detonates a bomb together with every object around it. Bomb collects the neighbours of the
 * bomb's parent cell and destination cell, the occupant of its own cell, and the bomb itself. It
 * then drops any null entry and anything 1.5 units or more away on either axis, calls Explode on
 * each remaining object and empties the list. The exploding flag makes any later Bomb call on this
 * object return at once, so chained explosions do not run it twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class Explosion : MonoBehaviour {

	public bool exploding = false;
	private BaseObject baseObj;
	private List<GameObject> combinedList = new List<GameObject>();

	public void Bomb(){
		if(exploding){
			return;
		}

		exploding = true;
		baseObj = GetComponent<BaseObject>();
		
		ManageList();

		Debug.Log("Final list is:");
		foreach(GameObject bomb in combinedList){
			Debug.Log(bomb);
			if(bomb){
				//call this only when bombs are being attached on field creation (at once) or with row 
				//(or there'll be horde of  revoking of this part after the first bomb)
				bomb.GetComponent<BaseObject>().Explode();
			}
		}

		combinedList.Clear();
	}

	private void ManageList(){
		CombinePCDC();

		// Duplicates are skipped, so the bomb and its cell's occupant appear at most once, even if
		// the neighbour dictionaries already hold them.
		if(!combinedList.Contains(baseObj.pCClass.isTakenBy)){
			Debug.Log("LIST DOESNT CONTAIN "+baseObj.pCClass.isTakenBy);
			combinedList.Add(baseObj.pCClass.isTakenBy);
		}
		if(!combinedList.Contains(gameObject)){
			Debug.Log("LIST DOESNT CONTAIN "+gameObject);
			combinedList.Add(gameObject);
		}

		DeleteEmpty(); 
	}

	private void DeleteEmpty(){
		foreach(GameObject obj in combinedList){
			if(obj != null){
				Vector2 dist = transform.position - obj.transform.position;
				// A diagonal neighbour at dx=1, dy=1 is kept, because both offsets are below 1.5.
				// An object two cells away on either axis is removed.
				if(Mathf.Abs(dist.x)>=1.5f || Mathf.Abs(dist.y)>=1.5){
					// Removing an item while a foreach runs over the list would break the
					// enumeration. So each removal starts a fresh recursive pass and this pass
					// returns at once.
					combinedList.Remove(obj);
					DeleteEmpty();
					return;
				}
			} else	{
				combinedList.Remove(obj);
				DeleteEmpty();
				return;
			}
		}
	}

	private void CombinePCDC(){
		foreach(GameObject obj in baseObj.pCClass.neighObjDict.Values){
			if(!combinedList.Contains(obj) && obj != null){
				Debug.Log("Adding "+obj);
				combinedList.Add(obj);
			}
		}
		// The destination cell is read only when one is set, which is while the bomb is moving.
		if(baseObj.dCClass){
			foreach(GameObject obj in baseObj.dCClass.neighObjDict.Values){
				if(!combinedList.Contains(obj) && obj != null){
					combinedList.Add(obj);
				}
			}
		}
	}
}
