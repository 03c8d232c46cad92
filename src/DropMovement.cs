/*
 * Moves falling grid objects. CheckBot lets the object fall when the cell below is free or
 * reserved for it; when it can't fall, it checks whether the object beneath is itself falling.
 * CheckSides looks for a diagonal slide off a support whose sloopy flag is set. The flags both set
 * are read by DecideToMove, which turns the object, sets its animation and calls the base Move
 * toward a neighbour cell; a sideways move also reserves a cell one row down. When the move ends,
 * AfterMove clears the flags and rebinds the object to its new cell. It then refreshes neighbours
 * of the old and new cells, releases the reservation, and checks for landing on the player or an
 * explosion.
 */
using UnityEngine;

public class DropMovement : Movement
{
    /// <summary>
    /// The three move flags are set by CheckBot or CheckSides and read by DecideToMove; ResetVars
    /// clears all six flags after each move.
    /// </summary>
    public bool canMoveDown;
    public bool canMoveLeft;
    public bool canMoveRight;

    /// <summary>
    /// The Next flags mark that this object can follow a move of a neighbour. They block CheckSides
    /// and are read by other objects, but DecideToMove never acts on them.
    /// </summary>
    public bool canMoveDownNext;
    public bool canMoveRightNext;
    public bool canMoveLeftNext;

    /// <summary>
    /// Copied from movingBot in AfterMove; the landing, damage and bomb checks act only when it is
    /// true.
    /// </summary>
    protected bool movedBot;

    Cell botCell;
    Cell rightCell;
    Cell leftCell;

    /// <summary>
    /// Cell reserved by this object during a sideways slide; AfterMove releases it once the object
    /// lands on a cell it reserved.
    /// </summary>
    public Cell reservedCell;

    /// <summary>
    /// Tests down, then left, then right. The isMoving guard stops a second move from starting
    /// while one is in flight.
    /// </summary>
    public void DecideToMove()
    {
        if (isMoving)
            return;
        if (canMoveDown)
        {
            transform.rotation = new Quaternion(0, 0, 0, 0);
            // A yDir of -1 drives the falling animation; AnimChecker sets it back to 0 once the
            // object is idle.
            animator.SetFloat("yDir", -1);
            Move(baseObj.pCClass.cellNeighDict[new Vector2(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y - 1)]);
        }
        if (canMoveLeft)
        {
            // Rotate only turns objects tagged Drop or Gem; other objects slide without turning.
            Rotate(-90);
            Move(baseObj.pCClass.cellNeighDict[new Vector2(baseObj.pCClass.pos.x - 1, baseObj.pCClass.pos.y)]);
            // Reserves the cell one row down and destVector.x columns across. Other objects' side
            // checks skip reserved cells, while CanFall still lets this object in because the
            // reservation is its own.
            reservedCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x + destVector.x, baseObj.pCClass.pos.y - 1).GetComponent<Cell>();
            reservedCell.ReserveCell(gameObject);
        }
        if (canMoveRight)
        {
            Rotate(90);
            Move(baseObj.pCClass.cellNeighDict[new Vector2(baseObj.pCClass.pos.x + 1, baseObj.pCClass.pos.y)]);
            reservedCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x + destVector.x, baseObj.pCClass.pos.y - 1).GetComponent<Cell>();
            reservedCell.ReserveCell(gameObject);
        }
    }

    /// <summary>
    /// Entry point for the vertical test. It reads the cell below, sets canMoveDown, sets
    /// canMoveDownNext only when falling is blocked, then tries to move.
    /// </summary>
    public void CheckBot()
    {
        if (isMoving)
            return;
        botCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y - 1).GetComponent<Cell>();
        CanFall();
        if (!canMoveDown)
            BotFallingChecker();
        DecideToMove();
    }

    void CanFall()
    {
        // Falling is allowed when the cell below is unoccupied, or when CheckReservation accepts
        // this object for it.
        if (!botCell.isTakenBy || botCell.CheckReservation(gameObject))
        {
            canMoveDown = true;
        }
        else
        {
            canMoveDown = false;
        }
    }

    void BotFallingChecker()
    {
        // canMoveDownNext becomes true only when the object below has a Movement and is moving
        // down, or is a DropMovement that can itself follow down. In a stacked column the flag
        // therefore spreads upward when lower objects are checked first.
        if (baseObj.pCClass.BottomCenterNeighbour.GetComponent<Movement>())
        {
            if ((baseObj.pCClass.BottomCenterNeighbour.GetComponent<DropMovement>() && baseObj.pCClass.BottomCenterNeighbour.GetComponent<DropMovement>().canMoveDownNext) || baseObj.pCClass.BottomCenterNeighbour.GetComponent<Movement>().movingBot)
            {
                canMoveDownNext = true;
            }
            else
            {
                canMoveDownNext = false;
            }
        }
        else
        {
            canMoveDownNext = false;
        }
    }

    public void CheckSides()
    {
        // A slide starts only when the object can neither fall nor follow a fall and is idle. The
        // object below must have its sloopy flag set and must not be moving.
        if (canMoveDown || canMoveDownNext || isMoving || !baseObj.pCClass.BottomCenterNeighbour.GetComponent<BaseObject>().sloopy || !BotIsStable())
            return;
        rightCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x + 1, baseObj.pCClass.pos.y).GetComponent<Cell>();
        leftCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x - 1, baseObj.pCClass.pos.y).GetComponent<Cell>();
        CanMoveLeftChecker();
        CanMoveRightChecker();
        // With hardDrops on, HardDropsMaker may cancel this slide in favour of the object above.
        if (GameManager.instance.hardDrops)
            HardDropsMaker();
        // Runs after both checkers and HardDropsMaker, so the random choice only picks between
        // sides still allowed.
        BothSidesPreventor();
        DecideToMove();
    }


    /// <summary>
    /// A left slide needs a free, unreserved left cell and no bottom-left neighbour. The top-left
    /// cell must be empty or hold something nonMovableOrCreature accepts. This only ever sets the
    /// flag; ResetVars clears it.
    /// </summary>
    void CanMoveLeftChecker()
    {
        if (!leftCell.isTakenBy && !leftCell.reserved && !baseObj.pCClass.BottomLeftNeighbour)
        {
            if (!baseObj.pCClass.TopLeftNeighbour || nonMovableOrCreature(baseObj.pCClass.TopLeftNeighbour))
            {
                canMoveLeft = true;
            }
        }
    }

    /// <summary>
    /// Mirror of the left check for the right side.
    /// </summary>
    void CanMoveRightChecker()
    {
        if (!rightCell.isTakenBy && !rightCell.reserved && !baseObj.pCClass.BottomRightNeighbour)
        {
            if (!baseObj.pCClass.TopRightNeighbour || nonMovableOrCreature(baseObj.pCClass.TopRightNeighbour))
            {
                canMoveRight = true;
            }
        }
    }

    /// <summary>
    /// Returns false only for movable non-creatures. For example, movable with creature set gives
    /// true, and not movable gives true whatever the creature flag is. A movable non-creature above
    /// a side cell therefore blocks the slide.
    /// </summary>
    public bool nonMovableOrCreature(GameObject obj)
    {
        bool isMovable = obj.GetComponent<BaseObject>().movable;
        bool isCreature = obj.GetComponent<BaseObject>().creature;
        if (isMovable)
        {
            if (isCreature)
                return true;
            else
                return false;
        }
        else
            return true;
    }

    /// <summary>
    /// True when the object below has no Movement or is not moving.
    /// </summary>
    public bool BotIsStable()
    {
        if (baseObj.pCClass.BottomCenterNeighbour.GetComponent<Movement>())
        {
            if (baseObj.pCClass.BottomCenterNeighbour.GetComponent<Movement>().isMoving)
                return false;
            else
                return true;
        }
        else
            return true;
    }

    /// <summary>
    /// If this object could slide and the DropMovement above it can or will slide too, this object
    /// yields. Its side flags are turned into the matching Next flags, which an object further down
    /// reads the same way. For example, when the object above has canMoveLeft set, this one ends
    /// with canMoveLeft false and canMoveLeftNext true.
    /// </summary>
    void HardDropsMaker()
    {
        if (canMoveLeft || canMoveRight)
        {
            if (baseObj.pCClass.TopCenterNeighbour && baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>())
            {
                if (baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>().canMoveLeftNext || baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>().canMoveRightNext || baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>().canMoveRight || baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>().canMoveLeft)
                {
                    canMoveLeft = false;
                    canMoveRight = false;
                    if (baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>().canMoveLeftNext || baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>().canMoveLeft)
                        canMoveLeftNext = true;
                    if (baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>().canMoveRightNext || baseObj.pCClass.TopCenterNeighbour.GetComponent<DropMovement>().canMoveRight)
                        canMoveRightNext = true;
                }
            }
        }
    }

    void BothSidesPreventor()
    {
        if (canMoveLeft && canMoveRight)
        {
            // Random.Range with int bounds excludes the upper bound, so rand is 0 or 1 and exactly
            // one side is dropped with even odds.
            int rand = Random.Range(0, 2);
            if (rand == 0)
                canMoveRight = false;
            if (rand == 1)
                canMoveLeft = false;
        }
    }

    protected override void Move(GameObject to)
    {
        // Moves at the default speed multiplier of 1.
        Move(to, 1);
    }

    protected override void Move(GameObject to, float speedMultiplier)
    {
        base.Move(to, speedMultiplier);
    }

    /// <summary>
    /// Clears isMoving before the cell rebind, so later checks see an idle object. MakePCDC hands
    /// back the cell just left, so the old and new cells both call RefreshForNeighbours.
    /// </summary>
    protected override void AfterMove()
    {
        StartCoroutine(AnimChecker());
        movedBot = movingBot;
        // Set after every move, so objects resting on this one pass the sloopy test in CheckSides.
        baseObj.sloopy = true;
        ResetVars();
        isMoving = false;
        ResetMovementSides();
        Cell oldPCClass;
        baseObj.MakePCDC(out oldPCClass);
        oldPCClass.RefreshForNeighbours();
        baseObj.pCClass.RefreshForNeighbours();
        // Runs only when the new parent cell was reserved by this object; the reserved flags are
        // then cleared on both the parent cell and reservedCell.
        if (baseObj.parentCell.GetComponent<Cell>().reservedBy == gameObject)
        {
            baseObj.parentCell.GetComponent<Cell>().reservedBy = null;
            baseObj.parentCell.GetComponent<Cell>().reserved = false;
            reservedCell.reserved = false;
            reservedCell = null;
        }
        StartCoroutine(Wait(oldPCClass, baseObj.pCClass));
        CheckForPlayerDamageAndBombLanding();
    }

    /// <summary>
    /// Waits one physics step, so a move that starts straight after this one keeps yDir; only an
    /// idle object gets yDir 0.
    /// </summary>
    System.Collections.IEnumerator AnimChecker()
    {
        yield return new WaitForFixedUpdate();
        if(!isMoving)
            animator.SetFloat("yDir", 0);
    }

    /// <summary>
    /// Acts only after a downward move. Two separate checks follow on the object below: a Player
    /// within 0.5 across and 1.4 up or down takes 25 damage, and an object with an Explosion starts
    /// ExplosionCooldown(0) while this object explodes.
    /// </summary>
    void CheckForPlayerDamageAndBombLanding()
    {
        if (!movedBot)
            return;
        if (baseObj.pCClass.BottomCenterNeighbour)
        {
            Vector2 dist = transform.position - baseObj.pCClass.BottomCenterNeighbour.transform.position;
            if (Mathf.Abs(dist.y) <= 1.4f && Mathf.Abs(dist.x) <= 0.5f)
            {
                if (baseObj.pCClass.BottomCenterNeighbour.tag == "Player")
                    GameManager.instance.Player.GetComponent<PlayerMovement>().TakeDamage(25);
            }
        }
        if (baseObj.pCClass.BottomCenterNeighbour && baseObj.pCClass.BottomCenterNeighbour.GetComponent<Explosion>())
        {
            StartCoroutine(baseObj.pCClass.BottomCenterNeighbour.GetComponent<BaseObject>().ExplosionCooldown(0));
            baseObj.Explode();
        }
    }

    void ResetVars()
    {
        canMoveDown = false;
        canMoveLeft = false;
        canMoveRight = false;
        canMoveDownNext = false;
        canMoveRightNext = false;
        canMoveLeftNext = false;
    }

    public void Rotate(float degree)
    {
        if (tag == "Drop" || tag == "Gem")
            StartCoroutine(RotateCo(degree));
    }

    /// <summary>
    /// Turns by steps of TRANSACTION_SPEED*180 degrees; the negative z makes positive degrees turn
    /// clockwise. It waits MINI_MOVE_DELAY after each step and snaps the rest once under two steps
    /// remain. For example, with TRANSACTION_SPEED 0.1 each step is 18 degrees: after four steps 18
    /// remain, which is under 36, so the last 18 are applied at once.
    /// </summary>
    System.Collections.IEnumerator RotateCo(float degree)
    {
        int degreeValue = (int)degree / 90;
        degree = Mathf.Abs(degree);

        while (transform.rotation.z != degree)
        {
            if (!GameManager.instance.paused)
            {
                transform.Rotate(new Vector3(0, 0, -GameManager.instance.TRANSACTION_SPEED * 90 * 2 * degreeValue));
                degree -= GameManager.instance.TRANSACTION_SPEED * 90 * 2;

                yield return null;
            }
            yield return new WaitForSeconds(GameManager.instance.MINI_MOVE_DELAY);
            if (degree < GameManager.instance.TRANSACTION_SPEED * 90 * 4)
            {
                transform.Rotate(new Vector3(0, 0, -degree * degreeValue));
                degree = 0;
                break;
            }
        }
    }
}
