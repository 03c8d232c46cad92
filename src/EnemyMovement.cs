/*
 * Moves an enemy by keeping a wall on its left. After each move or turn it reads the cells in
 * front, to the left and to the right of its facing. It turns left into an empty left cell or one
 * held by the player; otherwise it steps into an empty front cell, bites a player in front, or
 * turns right. Each move, turn and bite ends by calling CheckAndMove again, so the loop runs until
 * MoveDecider sees isBeingDestroyed. playerBiterCounter is set to 2 by a bite and counts down
 * after each move or turn, and the enemy only bites at 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyMovement : Movement
{
    #region variables

    public int playerBiterCounter;
    public float rotationIncrement;

    /// <summary>
    /// The order top, right, bot, left makes +1 a right turn and -1 a left turn in Rotate's modular
    /// arithmetic.
    /// </summary>
    enum Facing { top, right, bot, left };
    Facing facing;

    public GameObject faceCell;
    public GameObject leftCell;
    public GameObject rightCell;

    Cell fCClass;
    Cell lCClass;
    Cell rCClass;

    /// <summary>
    /// Set when a left turn starts and cleared after a move, so the enemy never turns left twice in
    /// a row and tries forward or right instead.
    /// </summary>
    public bool movingLeftForSelf;
    /// <summary>
    /// Cleared at each CheckAndMove and set once a turn or bite is chosen, which skips the
    /// front-cell branch.
    /// </summary>
    public bool madeCheck;

    /// <summary>
    /// False while BiteCo runs, so bites cannot overlap.
    /// </summary>
    bool canBite;

    #endregion

    /// <summary>
    /// Must be called once to start the loop; facing starts at top, and GetDirectionalCells looks
    /// up cells from it.
    /// </summary>
    public void Init()
    {
        canBite = true;
        movingLeftForSelf = false;
        madeCheck = false;
        facing = Facing.top;
        CheckAndMove();
    }

    protected override void AfterMove()
    {
        base.AfterMove();
        // Each finished step counts the bite cooldown down, clamped at 0.
        playerBiterCounter--;
        playerBiterCounter = playerBiterCounter <= 0 ? 0 : playerBiterCounter;
        animator.SetBool("Moving", false);
        movingLeftForSelf = false;
        CheckAndMove();
    }

    void CheckAndMove()
    {
        madeCheck = false;
        GetDirectionalCells();
        GetCellClasses();
        MoveDecider();
    }

    public void MoveDecider()
    {
        if (baseObj.isBeingDestroyed)
            return;

        if (!movingLeftForSelf)
        {
            if (lCClass.isEmpty)
            {
                Rotate(-90);
                madeCheck = true;
            }
            //Если в клетке стоит игрок, поворачиваемся налево и кусаем, если останется что укусить
            if (lCClass.isTakenBy == GameManager.instance.Player && playerBiterCounter == 0)
            {
                Rotate(-90);
                madeCheck = true;
            }
        }
        if (!madeCheck)
        {
            if (fCClass.isEmpty)
            {
                animator.SetBool("Moving", true);
                // The move ends in AfterMove, which restarts the loop, so returning here keeps the
                // enemy from also turning.
                Move(faceCell);
                return;
            }
            //Если в клетке стоит игрок, кусаем его
            if (fCClass.isTakenBy == GameManager.instance.Player && playerBiterCounter == 0)
                BitePlayer();
            else
                Rotate(90);
            madeCheck = true;
        }
    }

    /// <summary>
    /// Left and right are relative to facing. For example, facing right, left is the cell above
    /// (y+1) and right is the cell below (y-1).
    /// </summary>
    void GetDirectionalCells()
    {
        switch (facing)
        {
            case Facing.top:
                faceCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y + 1);
                leftCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x - 1, baseObj.pCClass.pos.y);
                rightCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x + 1, baseObj.pCClass.pos.y);
                break;
            case Facing.right:
                faceCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x + 1, baseObj.pCClass.pos.y);
                leftCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y + 1);
                rightCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y - 1);
                break;
            case Facing.bot:
                faceCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y - 1);
                leftCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x + 1, baseObj.pCClass.pos.y);
                rightCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x - 1, baseObj.pCClass.pos.y);
                break;
            case Facing.left:
                faceCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x - 1, baseObj.pCClass.pos.y);
                leftCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y - 1);
                rightCell = baseObj.pCClass.GetCellAt(baseObj.pCClass.pos.x, baseObj.pCClass.pos.y + 1);
                break;
        }
    }

    void GetCellClasses()
    {
        fCClass = faceCell.GetComponent<Cell>();
        lCClass = leftCell.GetComponent<Cell>();
        rCClass = rightCell.GetComponent<Cell>();
    }

    void Rotate(float degree)
    {
        // Updates facing before the turn animates and wraps it into 0..3. Facing top (0) with -90
        // gives -1, which becomes 3 (left); facing left (3) with +90 gives 4, and 4 % 4 is 0
        // (top).
        int tempFacing = (int)facing + (int)degree / 90;
        tempFacing = (tempFacing > 0) ? tempFacing : (tempFacing + 4);
        facing = (Facing)(tempFacing % 4);
        StartCoroutine(RotateCo(degree));
    }

    System.Collections.IEnumerator RotateCo(float degree)
    {
        // The step is 90 divided by the number of 0.02-second ticks in MOVE_TIME. For example,
        // MOVE_TIME 0.2 gives 10 ticks, so each step is 9 degrees.
        rotationIncrement = 90 / (GameManager.instance.MOVE_TIME / 0.02f);
        if (degree < 0)
        {
            movingLeftForSelf = true;
        }
        int degreeValue = (int)degree / 90;
        degree = Mathf.Abs(degree);

        while (transform.rotation.z != degree)
        {
            if (!GameManager.instance.paused)
            {
                transform.Rotate(new Vector3(0, 0, -rotationIncrement * degreeValue));
                degree -= rotationIncrement;
            }
            yield return new WaitForSeconds(GameManager.instance.MINI_MOVE_DELAY);
            if (degree < rotationIncrement)
            {
                // Snaps the leftover angle, counts the bite cooldown down once and restarts the
                // loop.
                transform.Rotate(new Vector3(0, 0, -degree * degreeValue));
                degree = 0;
                playerBiterCounter--;
                playerBiterCounter = playerBiterCounter <= 0 ? 0 : playerBiterCounter;
                CheckAndMove();
                break;
            }
        }
    }

    void BitePlayer()
    {
        if (canBite)
            StartCoroutine(BiteCo());
    }

    /// <summary>
    /// When not paused, deals 25 damage and sets the cooldown to 2. After MOVE_TIME it stops the
    /// animation, allows biting again and resumes the loop, whether paused or not.
    /// </summary>
    System.Collections.IEnumerator BiteCo()
    {
        if (!GameManager.instance.paused)
        {
            canBite = false;
            GameManager.instance.Player.GetComponent<PlayerMovement>().TakeDamage(25);
            playerBiterCounter = 2;
            animator.SetBool("Biting", true);
        }
        yield return new WaitForSeconds(GameManager.instance.MOVE_TIME);
        animator.SetBool("Biting", false);
        canBite = true;
        CheckAndMove();
    }
}
