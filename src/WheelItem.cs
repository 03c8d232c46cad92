/*
 * Holds an Image and a Text for one wheel entry as serialized fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelItem : MonoBehaviour
{
    public Image img;
    public Text amount;
}
