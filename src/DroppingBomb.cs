/*
 * After each move, a bomb that moved down onto any object below starts its own explosion cooldown.
 */
using UnityEngine;

public class DroppingBomb : DropMovement
{
    protected override void AfterMove()
    {
        base.AfterMove();
        CheckForExplosion();
    }

    void CheckForExplosion()
    {
        if (movedBot && baseObj.pCClass.BottomCenterNeighbour)
        {
            StartCoroutine(baseObj.ExplosionCooldown(0));
        }
    }
}
