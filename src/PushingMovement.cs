/*
 * A Movement subclass with no members of its own; all of its behaviour comes from Movement.
 */
using UnityEngine;

public class PushingMovement: Movement {

}
