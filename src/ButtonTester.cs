/*
 * Writes fixed messages to the Unity console when its methods are called.
 */
using UnityEngine.UI;
using UnityEngine;

public class ButtonTester : MonoBehaviour
{
    public Button button;

    public void Test()
    {
        Debug.Log("TEST");
    }

    public void Huest()
    {
        Debug.Log("Huest");
    }
}
