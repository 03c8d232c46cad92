/*
 * Base for objects that slide between cells. Move sets the direction flag, claims the destination
 * through SetDC, tells its neighbours and starts SmoothMovement. On arrival, AfterMove clears the
 * flags and makes the destination the current cell. It refreshes both cells' neighbours and, at
 * the end of the frame, asks GameManager to check dropping objects around them.
 */
using System.Collections;
using UnityEngine;

public abstract class Movement : MonoBehaviour
{
  protected BaseObject baseObj; //Компонент с данными по объекту
  public Animator animator;
  protected Vector2 destVector; //вектор передвижения и вектор к ячейке назначения
  public bool isMoving = false; //Обозначает, является ли объект передвигающимся
  public bool movingTop = false;
  public bool movingRight = false;
  public bool movingBot = false;
  public bool movingLeft = false; //обозначает движение в данном направлении

  protected void Awake()
  {
    baseObj = GetComponent<BaseObject>();
    animator = GetComponent<Animator>();
  }

  protected virtual void Move(GameObject to)
  {
    Move(to, 1);
  }

  protected virtual void Move(GameObject to, float speedMultiplier)
  {
    isMoving = true;
    DefineMovementSide(to);
    baseObj.SetDC(to);
    baseObj.dCClass.RefreshForNeighbours();
    StartCoroutine(SmoothMovement(to, GameManager.instance.TRANSACTION_SPEED * speedMultiplier));
  }

  public void PushSelf(GameObject to, float speed)
  {
    // The move runs at the given speed multiplier. A dropping object also rotates
    // -90 when pushed left and 90 otherwise.
    Move(to, speed);
    if (GetComponent<DropMovement>())
    {
      if (to.transform.position.x < transform.position.x) { GetComponent<DropMovement>().Rotate(-90); }
      else { GetComponent<DropMovement>().Rotate(90); }
    }
  }

  protected void DefineMovementSide(GameObject to)
  {

    // Only one flag is set: any vertical offset wins, so a diagonal up-right step sets only
    // movingTop.
    destVector = new Vector2(to.GetComponent<Cell>().pos.x - baseObj.pCClass.pos.x, to.GetComponent<Cell>().pos.y - baseObj.pCClass.pos.y);
    if (destVector.y == 0)
    {
      if (destVector.x > 0)
      {
        movingRight = true;
      }
      else
      {
        movingLeft = true;
      }
    }
    else
    {
      if (destVector.y > 0)
      {
        movingTop = true;
      }
      else
      {
        movingBot = true;
      }
    }
  }

  protected void ResetMovementSides()
  {
    destVector = Vector2.zero; movingBot = false; movingLeft = false; movingRight = false; movingTop = false;
  }

  protected IEnumerator SmoothMovement(GameObject end, float speed)
  {
    // Each tick moves at most speed units. While the game is paused the position stays put but the
    // loop keeps waiting. AfterMove runs once the object sits exactly on the target.
    float RemainingDistance = (baseObj.parentCell.transform.position - end.transform.position).magnitude;

    while (RemainingDistance > float.Epsilon)
    {
      Vector2 newPosition = Vector2.MoveTowards(transform.position, end.transform.position, speed);
      yield return new WaitForSeconds(GameManager.instance.MINI_MOVE_DELAY);
      if (!GameManager.instance.paused)
      {
        transform.position = newPosition;
      }
      RemainingDistance = (transform.position - end.transform.position).magnitude;
      if (RemainingDistance < float.Epsilon)
      {
        AfterMove();
      }
    }
  }

  protected virtual void AfterMove()
  {
    isMoving = false;
    ResetMovementSides();                               //Making self MovementSides null
    Cell oldPCClass;
    baseObj.MakePCDC(out oldPCClass);
    oldPCClass.RefreshForNeighbours();
    baseObj.pCClass.RefreshForNeighbours();                                        //В ячейку назначения записываем информацию о движимом обьекте
    StartCoroutine(Wait(oldPCClass, baseObj.pCClass));
  }

  public IEnumerator Wait(Cell oldPCClass, Cell newPCClass)
  {
    // Drops are checked only after the current frame ends, not inside AfterMove itself.
    yield return new WaitForEndOfFrame();
    GameManager.instance.CheckDropsMovement(oldPCClass, newPCClass);
  }
}
