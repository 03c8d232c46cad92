/*
 * Holds one field object's grid state: the cell it stands on, the cell it is heading to, and flags
 * for how it may be moved, eaten or destroyed. SetDC claims a destination, and MakePCDC later
 * turns that destination into the current cell. Removal frees the cells at once but hides the
 * object only after a delay, after which GameManager rechecks dropping objects around the freed
 * cells.
 */
using System.Collections;
using UnityEngine;

public class BaseObject : MonoBehaviour
{
  [Header("Additivity")]
  public BoxCollider2D boxCollider;
  [Header("Location")]
  public GameObject parentCell;

  public Cell pCClass;
  public GameObject destinationCell;   //Куда этот обсет пытается или уже наладился переместиться

  public Cell dCClass;                 //Скрипт ячейки назначения
  [Header("Movability")]               //Предопределенные поля подвижности в определенном направлении
  public bool movableVertically;

  public bool movableHorizontally;

  public bool creature;                                  //Обозначает, является ли чудовищем
  public bool movable;                                     //Обозначает, является ли переменчивым
  [Header("Modifications")]

  public bool consumable;                                                        //Обозначает, может ли быть съеден

  public bool sloopy;                  //Обозначает, склонен ли обьект к пошатыванию
  public bool damagebleOnAttemtMove;   //Обозначает, может ли данный обьект нанести урон при попытке сдвинуть
  public bool destroyable;
  public bool explodable;
  public bool isBeingDestroyed;

  private void Start() { boxCollider = GetComponent<BoxCollider2D>(); }

  /// <summary>
  /// Marks the destination as taken before the move starts, so other objects see it as occupied
  /// while this one is still travelling.
  /// </summary>
  public void SetDC(GameObject dc)
  {
    destinationCell = dc;
    dCClass = dc.GetComponent<Cell>();
    dCClass.isTakenBy = gameObject;
    dCClass.isEmpty = false;
  }

  public void MakePCDC(out Cell oldPCClass)
  {
    // The old cell is cleared only if it still points at this object, so a cell another object has
    // already entered keeps its occupant.
    if (pCClass.isTakenBy == gameObject) { pCClass.isEmpty = true; pCClass.isTakenBy = null; }
    oldPCClass = pCClass;
    parentCell = destinationCell;
    pCClass = dCClass;
    destinationCell = null;
    dCClass = null;
  }

  /// <summary>
  /// Clears both the current and the destination cell and hides this object from their neighbours'
  /// maps, so nothing treats it as present during the removal delay; a DropMovement reservation is
  /// released too.
  /// </summary>
  public void FreeCell()
  {
    pCClass.DisappearFromNeighs();
    pCClass.FreeCell();
    isBeingDestroyed = true;
    if (dCClass) { dCClass.DisappearFromNeighs(); dCClass.FreeCell(); }

    if (GetComponent<DropMovement>() && GetComponent<DropMovement>().reservedCell) GetComponent<DropMovement>().reservedCell.FreeCell();
  }

  /// <summary>
  /// The default delay is three quarters of MOVE_TIME, shortened by the speed buff percentage: with
  /// MOVE_TIME 0.4 and 25 buff points, 0.4 × 0.75 / 1.25 = 0.24 seconds.
  /// </summary>
  public void SafeRemove() { SafeRemove(GameManager.instance.MOVE_TIME * 3f / 4f / (1f + PlayerData.instance.moveSpeedBuffsAmount / 100f)); }

  public void SafeRemove(float timeToRemove)
  {
    FreeCell();
    StartCoroutine(WaitAndDestroy(timeToRemove));
  }

  private IEnumerator WaitAndDestroy(float timeToRemove)
  {
    yield return new WaitForSeconds(timeToRemove);
    // pCClass and dCClass still refer to the cells freed earlier, so drops around them are
    // rechecked before the object is hidden.
    GameManager.instance.CheckDropsMovement(pCClass, dCClass);
    gameObject.SetActive(false);
  }

  //Действия
  public IEnumerator MoveToMouth(Vector2 end, float speed, GameObject player)
  {
    // Steps toward end by speed each MINI_MOVE_DELAY tick. Within a fifth of a step it snaps to
    // end, marks the player's move as finished and clears the eating and tongue state and
    // animation.
    float RemainingDistance = ((Vector2)transform.position - end).magnitude;

    while (RemainingDistance > float.Epsilon)
    {
      Vector2 newPosition = Vector2.MoveTowards(transform.position, end, speed);
      yield return new WaitForSeconds(GameManager.instance.MINI_MOVE_DELAY);
      transform.position = newPosition;
      RemainingDistance = ((Vector2)transform.position - end).magnitude;
      if (RemainingDistance < speed / 5)
      {
        transform.position = end;
        FieldCeller.fieldInstance.gameplayVars.playerMoveFinished = true;
        player.GetComponent<PlayerMovement>().eating = false;
        player.GetComponent<PlayerMovement>().tongueUsing = false;
        player.GetComponent<PlayerMovement>().animator.SetFloat("xDir", 0);
        player.GetComponent<PlayerMovement>().animator.SetFloat("yDir", 0);
        player.GetComponent<PlayerMovement>().animator.SetBool("eating", false);
        player.GetComponent<PlayerMovement>().animator.SetBool("tongue", false);
        yield return null;
      }
    }
  }

  public void Explode()
  {
    if (!destroyable || isBeingDestroyed) { return; }
    // An explosion never destroys the player; the player takes 25 damage instead.
    if (tag == "Player") { GetComponent<PlayerMovement>().TakeDamage(25); return; }
    SoundManager.instance.PlaySound(SoundManager.instance.explosion);
    movableHorizontally = false;
    movableVertically = false;
    sloopy = false;
    consumable = false;
    isBeingDestroyed = true;
    damagebleOnAttemtMove = true;
    Animator animator = GetComponent<Animator>();
    animator.SetBool("Exploding", true);
    // Explodable objects fire their own Explosion after half a move time; other objects are
    // removed after one full move time.
    if (explodable) { StartCoroutine(ExplosionCooldown()); }
    else { SafeRemove(GameManager.instance.MOVE_TIME); }
  }

  private IEnumerator ExplosionCooldown() { StartCoroutine(ExplosionCooldown(GameManager.instance.MOVE_TIME / 2)); yield return null; }

  public IEnumerator ExplosionCooldown(float cooldownTime)
  {
    float timeToRemoveSelf = GameManager.instance.MOVE_TIME;
    // A call while the Explosion is already exploding does nothing.
    if (GetComponent<Explosion>().exploding) { yield break; }
    yield return new WaitForSeconds(cooldownTime);
    Debug.Log("Explosion cooldown for " + gameObject + " is " + cooldownTime);
    // A zero cooldown applies the same lockdown and explosion animation as Explode before bombing.
    if (cooldownTime == 0)
    {
      movableHorizontally = false;
      movableVertically = false;
      sloopy = false;
      consumable = false;
      isBeingDestroyed = true;
      damagebleOnAttemtMove = true;
      Animator animator = GetComponent<Animator>();
      animator.SetBool("Exploding", true);
    }
    GetComponent<Explosion>().Bomb();
    SafeRemove(timeToRemoveSelf);
  }
}
