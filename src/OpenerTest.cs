/*
 * Draws a Show button that logs every cloud coordinate of the assigned level.
 */
using UnityEngine;

public class OpenerTest : MonoBehaviour {

	public LevelCoords level;

	void OnGUI(){
		if(GUI.Button(new Rect(10, 40, 100, 30), "Show")){
			foreach(Vector2 vect in level.cloudCoordList){
				Debug.Log(vect);
			}
		}
	}

}
