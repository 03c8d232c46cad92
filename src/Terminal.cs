/*
 * The first Terminate call starts a zero-delay explosion cooldown on every existing bomb in the
 * field's distance-bomb dictionary. Later calls do nothing.
 */
using UnityEngine;

public class Terminal : MonoBehaviour {

	bool terminated = false;

	public void Terminate(){
		if(terminated){
			return;
		}

		terminated = true;

		foreach(GameObject bomb in FieldCeller.fieldInstance.gameplayVars.distanceBombDict.Values){
			if(bomb){
				StartCoroutine(bomb.GetComponent<BaseObject>().ExplosionCooldown(0));
			}
		}
	}
}
