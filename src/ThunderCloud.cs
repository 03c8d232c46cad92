/*
 * Switches a cloud between calm and thunder, rolling again every MOVE_TIME. While calm, it can be
 * eaten and does no damage; while thundering, it damages anyone who tries to move in and cannot be
 * eaten. The loop stops once the object is being destroyed.
 */
using UnityEngine;
using System.Collections;

public class ThunderCloud: MonoBehaviour {

	public int oneOfHowManyPercentThunder;
	private BaseObject baseObj;
	private bool inited = false;
	private Animator animator;

	private void Start(){
		if(!inited){
			baseObj = GetComponent<BaseObject>();
			animator = GetComponent<Animator>();
			inited = true;
		}
	}

	public void CheckThunder(){
		// Start is called by hand so CheckThunder works even before Unity runs Start, and the
		// inited flag keeps setup from repeating.
		Start ();
		
		if(baseObj.isBeingDestroyed){
			return;
		}

		// The integer Random.Range excludes its upper bound, so rand falls in 1..N and thunder has
		// a 1 in N chance. For example, N=4 gives 25%.
		int rand = Random.Range(1, oneOfHowManyPercentThunder+1);
		if(rand != 1){
			StartCoroutine(PeacefullWeather()); 
		} else {
			StartCoroutine(Thunder());
		}
	}

	private IEnumerator PeacefullWeather(){
		baseObj.damagebleOnAttemtMove = false;
		baseObj.consumable = true;
		animator.SetBool("Thunder", false);
		yield return new WaitForSeconds(GameManager.instance.MOVE_TIME);
		CheckThunder();
	}

	private IEnumerator Thunder(){
		baseObj.consumable = false;
		baseObj.damagebleOnAttemtMove = true;
		animator.SetBool("Thunder", true);
		yield return new WaitForSeconds(GameManager.instance.MOVE_TIME);
		CheckThunder();
	}
}
