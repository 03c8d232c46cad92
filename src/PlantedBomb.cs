/*
 * Plants a bomb where the player stands. newPlantedBomb spawns a hidden bomb on a cell, and
 * PlantBomb flags the player and blocks player moves for two MOVE_TIMEs. Spawn then shows the bomb
 * and counts down one eaten bomb. It attaches the bomb and then the player to the cell and
 * re-enables moves. The bomb explodes 3.5 MOVE_TIMEs later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlantedBomb : MonoBehaviour
{
    BaseObject baseObj;
    public GameObject cell;

    public static GameObject newPlantedBomb(GameObject atCell)
    {
        // Spawned hidden at the cell's pos; it stays invisible until Spawn.
        GameObject bomb = Instantiate(FieldCeller.fieldInstance.PlantedEatableBomb, atCell.GetComponent<Cell>().pos, Quaternion.identity);

        bomb.GetComponent<PlantedBomb>().baseObj = bomb.GetComponent<BaseObject>();
        bomb.GetComponent<PlantedBomb>().cell = atCell;
        bomb.GetComponent<SpriteRenderer>().enabled = false;

        return bomb;
    }

    public void PlantBomb()
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().standingOnPlantedBomb = true;
        StartCoroutine(WaitAndSpawn());
    }

    IEnumerator WaitAndSpawn()
    {
        // Cleared for the whole delay and set back to true only in Spawn.
        FieldCeller.fieldInstance.gameplayVars.playerMoveFinished = false;
        yield return new WaitForSeconds(GameManager.instance.MOVE_TIME * 2);
        Spawn();
    }

    private void Spawn()
    {
        FieldCeller.fieldInstance.gameplayVars.bombsEatenAmount--;
        FieldCeller.fieldInstance.gameplayVars.ShowEatableBombsAmount();

        GetComponent<SpriteRenderer>().enabled = true;

        cell.GetComponent<Cell>().AttachObject(gameObject);
        cell.GetComponent<Cell>().GetNeighObjects();
        cell.GetComponent<Cell>().AttachObject(GameManager.instance.Player);
        FieldCeller.fieldInstance.gameplayVars.playerMoveFinished = true;
        GameManager.instance.Player.GetComponent<PlayerMovement>().animator.SetBool("planting", false);
        StartCoroutine(WaitAndBomb());
    }

    IEnumerator WaitAndBomb()
    {
        yield return new WaitForSeconds(GameManager.instance.MOVE_TIME * 3.5f);
        baseObj.Explode();
    }
}
