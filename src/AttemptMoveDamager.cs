/*
 * Deals 25 damage to the player when something tries to move into this object's cell, but only if
 * the object's BaseObject allows it, and then blocks further damage until a timed coroutine turns
 * it back on.
 */
using UnityEngine;
using System.Collections;

public class AttemptMoveDamager : MonoBehaviour {

	public bool damageble = false;
	private BaseObject baseobj;
	public bool canDamageNow = true;

	void Start () {
		baseobj = GetComponent<BaseObject>();
	}
	
	public void OnAttemptMove(){
		if(canDamageNow){
			RefreshFromBase();

			if(damageble){
				GameManager.instance.Player.GetComponent<PlayerMovement>().TakeDamage(25);
				canDamageNow = false;
				// A coroutine cannot start on an inactive object, so in that case canDamageNow
				// stays false.
				if(gameObject.activeSelf){
					StartCoroutine(WaitTillDamagebleAgain());
				}
			}
		}
	}

	private IEnumerator WaitTillDamagebleAgain(){
		// The cooldown is PIXELS_PER_SIDE divided by TRANSACTION_SPEED, multiplied by 0.015.
		yield return new WaitForSeconds((GameManager.instance.PIXELS_PER_SIDE/GameManager.instance.TRANSACTION_SPEED)*0.015f);
		canDamageNow = true;
	} 

	private void RefreshFromBase(){
		if(baseobj.damagebleOnAttemtMove){
			damageble = true;	
		}
		else{ 
			damageble = false;
		}
	}


}
