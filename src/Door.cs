/*
 * Marks the door as opened and fires its animator's open trigger.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public bool opened = false;

    public void OpenDoor()
    {
        opened = true;
        GetComponent<Animator>().SetTrigger("open");
    }
}
