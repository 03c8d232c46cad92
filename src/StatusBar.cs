/*
 * Persistent on-screen log: Awake resets the Text to a header, and Add appends one line per
 * message. Callers check instance for null first.
 */
using UnityEngine.UI;
using UnityEngine;

public class StatusBar : MonoBehaviour
{
    public static StatusBar instance = null;
    // Use this for initialization
    private void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        this.GetComponent<Text>().text = "Status Bar:";
    }

    /// <summary>
    /// Needs a Text component on the same object; each call adds a new line.
    /// </summary>
    public void Add(string s)
    {
        this.GetComponent<Text>().text += "\n" + s;
    }
}
