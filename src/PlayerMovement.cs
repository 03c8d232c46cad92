/*
 * Controls the player on top of Movement. On each FixedUpdate after the previous move has
 * finished, it handles planting, buff targeting and directional input, either from swipes or from
 * values assigned to the public fields, and resolves a target cell. It then either pulls an edible
 * occupant with the tongue or moves. Move first triggers side effects on the occupant, then moves
 * if the cell is empty, consumable, a pipe with a free exit or an open door; otherwise it tries to
 * push the occupant and moves again. Teleport and cell-destroy buffs work in two steps: a click
 * highlights a cell, and TPtoCell or DestroyCell spends the buff.
 */
using UnityEngine;
using System.Collections;

public class PlayerMovement: Movement {

	public float horizontal = 0;
	public float vertical = 0;
	public bool tonguePressed = false;
	public bool plantPressed = false;
	public bool doingAction = false;
	/// <summary>
	/// This is set to 2 when the move goes through a pipe, and AfterMove resets it to 1.
	/// </summary>
	private float nextTurnSpeedMultiplier = 1;
	private Vector2 destCoords;
	/// <summary>
	/// This is the cell the next move goes to. UpdateDestination sets it, and CellIsTakenByPipe
	/// overwrites it with the pipe's exit, which makes base.Move land there.
	/// </summary>
	private GameObject toCell;
	public bool eating = false;
	public bool tongueUsing = false;
	public bool standingOnPlantedBomb = false;
	public GameObject plantedBomb;

	/// <summary>
	/// A value of (-1,-1) means no swipe is in progress.
	/// </summary>
	private Vector2 touchOrigin = -Vector2.one;

	public bool teleportPressed = false;
	public bool cellDestroyerPressed = false;
	public LayerMask guiLayer;
	public GameObject selectedCell;

	public bool rightBut = false;
	public bool leftBut = false;
	public bool upBut = false;
	public bool downBut = false;
	public bool tongueBut = false;
	public bool plantBut = false;

	protected override void AfterMove () {
		// Setting this lets FixedUpdate accept input again on the next physics step.
		FieldCeller.fieldInstance.gameplayVars.playerMoveFinished = true;
		standingOnPlantedBomb = false;
		nextTurnSpeedMultiplier = 1f;
		eating = false;
		tongueUsing = false;
		doingAction = false;
		FieldCeller.fieldInstance.gameplayVars.AfterMove();

		base.AfterMove();
		AnimationDelay();
	}

	private void AnimationDelay(){
		StartCoroutine(AnimToZero());
		animator.SetBool("pushing", false);
		animator.SetBool("eating", false);
		animator.SetBool("tongue", false);
		animator.SetBool("moving", false);
	}
	private IEnumerator AnimToZero(){
		// Waiting one physics step means that if a new move has already set doingAction, its
		// direction values are not zeroed.
		yield return new WaitForFixedUpdate();
		if(!doingAction){
			animator.SetFloat("xDir", 0);
			animator.SetFloat("yDir", 0);
		}
	}

	protected bool CanMove(GameObject cell){
		// The checks after CellEmpty read isTakenBy directly, so they rely on empty cells being
		// handled first. CellConsumable and CellIsTakenByPipe also set eating, toCell and the
		// speed multiplier as side effects.
		if(CellEmpty(cell)){
			return true;
		} else if (CellConsumable(cell)){
			return true;
		} else if (CellIsTakenByPipe(cell)){
			return true;
		} else if (CellIsTakenByOpenedDoor(cell)){
			return true;
		}
		return false;
	}

	private bool CellEmpty(GameObject cell){
		if(cell.GetComponent<Cell>().isEmpty){
			return true;
		}
		return false;
	}

	private bool CellConsumable(GameObject cell){
		if(cell.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>().consumable){
			// A consumable cell is always passable, but eating is set only when the object's
			// parent or destination cell is this cell.
			if(cell == cell.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>().parentCell || 
			   cell == cell.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>().destinationCell){ 
				eating = true;
			}
			return true;
		}
		return false;
	}

	private bool CellIsTakenByPipe(GameObject cell){
		if(cell.GetComponent<Cell>().isTakenBy.GetComponent<Pipe>()){
			Pipe pipe = cell.GetComponent<Cell>().isTakenBy.GetComponent<Pipe>();
			// The pipe's dictionary maps the cell the player stands on to the exit cell, so a pipe
			// can be entered only from the cells it lists. It is passable only if that exit is
			// empty, and then the move runs at double speed.
			if(pipe.inOutDict.ContainsKey(baseObj.parentCell)){
				toCell = pipe.inOutDict[baseObj.parentCell];
				if(CellEmpty(toCell)) nextTurnSpeedMultiplier = 2;
				return CellEmpty(toCell);
			}
		}
		return false;
	}

	private bool CellIsTakenByOpenedDoor(GameObject cell){
		if(cell.GetComponent<Cell>().isTakenBy.GetComponent<Door>() &&
		    cell.GetComponent<Cell>().isTakenBy.GetComponent<Door>().opened){
			return true;
		}
		return false;
	}

	private void AttemtMove(GameObject to){
		// This runs before CanMove, so damage and terminals trigger even when the move is blocked.
		if(to.GetComponent<Cell>().isTakenBy){
			if(to.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>().damagebleOnAttemtMove){
				to.GetComponent<Cell>().isTakenBy.GetComponent<AttemptMoveDamager>().OnAttemptMove();
			}
			if(to.GetComponent<Cell>().isTakenBy.GetComponent<Terminal>()){
				to.GetComponent<Cell>().isTakenBy.GetComponent<Terminal>().Terminate();
			}
		}
	}

	protected override void Move (GameObject cell)
	{
		AttemtMove(cell);

		if(CanMove(cell)){
			doingAction = true;
			FieldCeller.fieldInstance.gameplayVars.playerMoveFinished = false;
			//animation
			animator.SetBool("moving", true);
			animator.SetFloat("xDir", horizontal);
			animator.SetFloat("yDir", vertical);

			//eating anims
			if(eating){
				animator.SetBool("eating", true);
				Eat(cell);
			}

			if(standingOnPlantedBomb){
				// When stepping off a planted bomb, the bomb is attached back to its own cell.
				plantedBomb.GetComponent<PlantedBomb>().cell.GetComponent<Cell>().AttachObject(plantedBomb);
			}

			// The move goes to toCell, which differs from cell only after a pipe redirect. The
			// speed is the multiplier times (1 + buffs/100); for example, a pipe with 10
			// move-speed buffs gives 2 × 1.1 = 2.2.
			base.Move(toCell, nextTurnSpeedMultiplier*(1+PlayerData.instance.moveSpeedBuffsAmount/100.0f));

			if(nextTurnSpeedMultiplier == 2){
				SoundManager.instance.PlaySound(SoundManager.instance.squeeze);
			}

		} else {
			// A blocked move becomes a push attempt on the occupant.
			PushDrop(cell);
		}

	}

	private void PushDrop(GameObject cell){
		GameObject toPush = cell.GetComponent<Cell>().isTakenBy;
		//check if exists for sure
		if (toPush.GetComponent<Movement> () && !toPush.GetComponent <Movement> ().isMoving) {
			//check if it is possible to push in our direction
			if(toPush.GetComponent<BaseObject>().movableHorizontally || toPush.GetComponent<BaseObject>().movableVertically){
				// A destVector.x of 0 means a vertical move. An object movable only horizontally
				// therefore refuses vertical pushes, and the next check handles the opposite case.
				if(!toPush.GetComponent<BaseObject>().movableVertically && destVector.x == 0){
					return;
				}
				if(!toPush.GetComponent<BaseObject>().movableHorizontally && destVector.y == 0){
					return;
				}

				//movement process
				Cell pC = toPush.GetComponent<BaseObject>().pCClass;
				//update destination
				Vector2 destCoords = pC.pos+destVector;
				//check, if the next cell is pushable
				if(!pC.cellNeighDict[destCoords].GetComponent<Cell>().isEmpty){
					return;
				}

				doingAction = true;
				//animation
				animator.SetBool("pushing", true);

				SoundManager.instance.PlaySound(SoundManager.instance.push);

				toPush.GetComponent<Movement>().PushSelf(pC.cellNeighDict[destCoords],
			                                         (1+PlayerData.instance.moveSpeedBuffsAmount/100.0f)); 
				// Freeing the pushed object's old cell, which is the player's target, lets the
				// recursive Move pass CanMove through the empty-cell check.
				pC.FreeCell();

				Move(cell);
				
			}
		}
	}

	private void FixedUpdate(){
		// All input, including planting and buffs, is ignored while a move is still in progress.
		if(!FieldCeller.fieldInstance.gameplayVars.playerMoveFinished){
			return;
		}

		if(plantPressed){
			// Planting needs at least one eaten bomb. A plant press returns in either case, so no
			// movement happens in that step.
			if(FieldCeller.fieldInstance.gameplayVars.bombsEatenAmount > 0){
				animator.SetBool("planting", true);
				SoundManager.instance.PlaySound(SoundManager.instance.excrement);
				plantedBomb = PlantedBomb.newPlantedBomb(baseObj.parentCell);
				plantedBomb.GetComponent<PlantedBomb>().PlantBomb();
			}

			return;
		}

		if(teleportPressed){
			TeleportActivated();
		}
		if(cellDestroyerPressed){
			CellDestroyerActivated();
		}

		// In button mode GetInput is skipped, so horizontal and vertical keep whatever values were
		// assigned to these public fields.
		if(GameManager.instance.mobileControl != MobileControlType.Buttons){
			GetInput();
		}

		if(horizontal != 0 || vertical != 0){
			ProcessInput();

			// ProcessInput can cancel a blocked diagonal by zeroing both axes, so the values are
			// checked again.
			if(horizontal != 0 || vertical != 0){
				if(tonguePressed){
					TongueControll(toCell);
				} else 	{
					Move (toCell);
				}
			}
		}
	}

	private void GetInput(){
		if (GameManager.instance.mobileControl == MobileControlType.Swipe) {
			if (Input.touchCount > 0) {
				Touch myTouch = Input.touches [0];
				// While the tongue is pressed and two touches exist, the second touch drives the
				// swipe.
				if(tonguePressed && Input.touchCount > 1){
					myTouch = Input.touches[1];
				}
				if (myTouch.phase == TouchPhase.Began) {
					touchOrigin = myTouch.position;
				} else if (myTouch.phase == TouchPhase.Moved || myTouch.phase == TouchPhase.Stationary) {
					Vector2 touchEnd = myTouch.position;
					//check distance
					if (Vector2.Distance (touchEnd, touchOrigin) < 110f) {
						return;
					}
					float x = touchEnd.x - touchOrigin.x;
					float y = touchEnd.y - touchOrigin.y;
					if (Mathf.Abs (x) > Mathf.Abs (y)) {
						horizontal = x > 0 ? 1 : -1;
					} else {
						vertical = y > 0 ? 1 : -1;
					}
				} else if (myTouch.phase == TouchPhase.Ended) {
					// Lifting the finger, or having no touches at all, clears the direction and
					// the swipe origin.
					horizontal = 0;
					vertical = 0;
					touchOrigin.x = -1;
					touchOrigin.y = -1;
				}
			} else {
				horizontal = 0;
				vertical = 0;
				touchOrigin.x = -1;
				touchOrigin.y = -1;
			}
		} 
	}

	private void ProcessInput(){
		UpdateDestination();

		// A diagonal input tries the horizontal step first, then the vertical one, and cancels if
		// both are blocked. For example, up-right against a wall on the right but with free space
		// above keeps only vertical.
		if (Mathf.Abs(horizontal) == Mathf.Abs(vertical)) {
			//for wall hitting prevention
			if(CanMove(baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x + destVector.x, baseObj.pCClass.pos.y))){
				vertical = 0;
			} else if (CanMove(baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y + destVector.y))){
				horizontal = 0;
			} else {
				horizontal = 0;
				vertical = 0;
			}
			// The destination is recomputed for the single remaining axis.
			UpdateDestination();
		}
	}

	private void UpdateDestination(){
		if(horizontal == 0 && vertical == 0){
			return;
		}
		destCoords = baseObj.pCClass.pos + new Vector2(horizontal, vertical);
		toCell = baseObj.pCClass.GetCellAt(destCoords.x, destCoords.y);

		DefineMovementSide(toCell);
	}

	private void TongueControll(GameObject cell){
		// The tongue only acts when CanMove found a consumable occupant and set eating.
		if(CanMove(cell) && eating){

			tongueUsing = true;
			//animation
			animator.SetBool("tongue", true);
			animator.SetFloat("xDir", cell.transform.position.x-transform.position.x);
			animator.SetFloat("yDir", cell.transform.position.y-transform.position.y);

			FieldCeller.fieldInstance.gameplayVars.playerMoveFinished = false;
			
			BaseObject obj = cell.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>();
			
			// The eaten object animates toward the player while Eat credits and removes it in the
			// same step.
			StartCoroutine(obj.MoveToMouth(transform.position, GameManager.instance.TRANSACTION_SPEED, gameObject));
			Eat(cell);
		}
	}

	private void Eat(GameObject cell){
		// The occupant is credited to the gameplay state while isTakenBy still refers to it, and
		// only then removed.
		FieldCeller.fieldInstance.gameplayVars.Eat(cell.GetComponent<Cell>().isTakenBy);
		cell.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>().SafeRemove();
	}

	public void TakeDamage(int damage){
		animator.SetBool("hurt", true);
		StartCoroutine(HurtCD());
		FieldCeller.fieldInstance.gameplayVars.DamagePlayer(damage);
	}

	private IEnumerator HurtCD(){
		// The hurt animation lasts one MOVE_TIME.
		yield return new WaitForSeconds(GameManager.instance.MOVE_TIME);
		animator.SetBool("hurt", false);
	}

	public void TeleportActivated(){
		if(PlayerData.instance.teleportBuffsAmount <= 0){
			return;
		}
		// Selection happens when Fire1 is released. A hit on guiLayer near the pointer means the
		// click was on the interface and is ignored.
		if(Input.GetButtonUp("Fire1")){
			Vector2 rayPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if(Physics2D.Raycast(rayPos, new Vector2(rayPos.x+0.01f, rayPos.y+0.01f), 0.03f, guiLayer)){
				return;
			}
			GameObject target = FindNearestCell(rayPos);
			if(target && AbleToTP(target)){
				DeselectCell();
				selectedCell = target;
				selectedCell.GetComponent<Cell>().Highlight(true);
			}
		}
	}

	private bool AbleToTP(GameObject cell){
		if(!cell.GetComponent<Cell>().isTakenBy){
			float distX = Mathf.Abs(cell.transform.position.x - transform.position.x);
			float distY = Mathf.Abs(cell.transform.position.y - transform.position.y);
			// Teleport targets must be unoccupied and within 3 units on both axes. For example, 3
			// right and 2 up is allowed, but 4 right is not.
			if(distX <= 3 && distY <= 3){
				return true;
			}
		}
		return false;
	}

	public void TPtoCell(){
		// The selection is checked again because the cell may have filled since it was
		// highlighted.
		if(selectedCell && AbleToTP(selectedCell)){
			PlayerData.instance.teleportBuffsAmount--;
			// The jump sets the destination cell, refreshes its neighbours, moves the transform
			// and then runs AfterMove, so it ends the turn like a normal move.
			isMoving = true;
			baseObj.SetDC(selectedCell);
			baseObj.dCClass.RefreshForNeighbours();
			transform.position = selectedCell.transform.position;
			AfterMove();
			DeselectCell();
		}
	}

	private bool CellDestroyable(GameObject cell){
		// Only occupied cells whose object is destroyable and not a creature can be targeted.
		if(cell.GetComponent<Cell>().isTakenBy && cell.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>().destroyable &&
		   			!cell.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>().creature){
			return true;	
		}
		return false;
	}

	public void CellDestroyerActivated(){
		if(PlayerData.instance.destroyCellBuffsAmount <= 0){
			return;
		}
		if(Input.GetButtonUp("Fire1")){
			Vector2 rayPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if(Physics2D.Raycast(rayPos, new Vector2(rayPos.x+0.01f, rayPos.y+0.01f), 0.03f, guiLayer)){
				return;
			}
			GameObject target = FindNearestCell(rayPos);
			if(target && CellDestroyable(target)){
				DeselectCell();
				selectedCell = target;
				selectedCell.GetComponent<Cell>().Highlight(true);
			}
		}
	}

	public void DestroyCell(){
		if(selectedCell && CellDestroyable(selectedCell)){
			PlayerData.instance.destroyCellBuffsAmount--;
			selectedCell.GetComponent<Cell>().isTakenBy.GetComponent<BaseObject>().SafeRemove(0.02f);
			DeselectCell();
		}
	}



	private GameObject FindNearestCell(Vector2 at){
		// Adding 0.5 and then truncating rounds non-negative coordinates to the nearest cell. For
		// example, (2.6, 3.4) becomes (3.1, 3.9) and then (3, 3). If no cell has that key,
		// TryGetValue leaves the result null.
		at+=new Vector2(0.5f, 0.5f);
		int x = (int) at.x;
		int y = (int) at.y;
		Vector2 pos = new Vector2(x, y);
		GameObject cell;
		FieldCeller.fieldInstance.gameplayVars.cellsDict.TryGetValue(pos, out cell);
		return cell;
	}

	public void DeselectCell(){
		if(selectedCell){
			selectedCell.GetComponent<Cell>().Highlight(false);
			selectedCell = null;
		}
	}

	public void DisableBuffAcceptionPanels(){
		// Both buff confirmation panels are hidden.
		FieldCeller.fieldInstance.gameplayVars.buffs.tpPanel.SetActive(false);
		FieldCeller.fieldInstance.gameplayVars.buffs.cellRemovalPanel.SetActive(false);
	}

}
