/*
 * Connects on-screen UI events to the input fields of the player's PlayerMovement and shows the
 * control widgets that match GameManager.instance.mobileControl. Press events set a direction
 * value or a flag, and release events reset it to zero or false, so input lasts only while a
 * control is held. Pause hides every control widget, and resuming rebuilds the set through
 * ShowControlButtons.
 */
using UnityEngine;

public class ButtonInput : MonoBehaviour
{
    public GameObject pausePanel;
    public GameObject[] controlButtons;
    public GameObject[] helperButtons;

    public GameObject joystick;
    public GameObject joyBorders;

    void Awake()
    {
        ShowControlButtons();
    }

    public void ShowControlButtons()
    {
        // Buttons shows the control buttons, Joystick shows the joystick and its borders, and
        // Swipe shows neither. Helper buttons are shown in every case, including a value that
        // matches no case.
        switch (GameManager.instance.mobileControl)
        {
            case MobileControlType.Buttons:
                joystick.SetActive(false);
                joyBorders.SetActive(false);
                foreach (GameObject gameObject in controlButtons)
                {
                    gameObject.SetActive(true);
                }
                break;
            case MobileControlType.Joystick:
                joystick.SetActive(true);
                joyBorders.SetActive(true);
                foreach (GameObject gameObject in controlButtons)
                {
                    gameObject.SetActive(false);
                }
                break;
            case MobileControlType.Swipe:
                joystick.SetActive(false);
                joyBorders.SetActive(false);
                foreach (GameObject gameObject in controlButtons)
                {
                    gameObject.SetActive(false);
                }
                break;
        }
        foreach (GameObject gameObject in helperButtons)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// val is the axis value supplied by the button's event; HorizontalUp sets it back to 0.
    /// </summary>
    public void HorizontalDown(float val)
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().horizontal = val;
    }

    public void VerticalDown(float val)
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().vertical = val;
    }

    public void TongueDown()
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().tonguePressed = true;
    }

    public void PlantingDown()
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().plantPressed = true;      
    }

    public void HorizontalUp()
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().horizontal = 0;
    }

    public void VerticalUp()
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().vertical = 0;
    }

    public void TongueUp()
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().tonguePressed = false;
    }
    public void PlantingUp()
    {
        GameManager.instance.Player.GetComponent<PlayerMovement>().plantPressed = false;       
    }

    public void Pause()
    {
        // Toggles on GameManager.instance.paused. Pausing also hides the helper buttons, which
        // ShowControlButtons turns back on when play resumes.
        if(!GameManager.instance.paused)
        {
            GameManager.instance.Pause(true);
            pausePanel.SetActive(true);
            foreach(GameObject gameObject in controlButtons)
            {
                gameObject.SetActive(false);
            }
            foreach(GameObject gameObject in helperButtons)
            {
                gameObject.SetActive(false);
            }
            joystick.SetActive(false);
            joyBorders.SetActive(false);
        }
        else
        {
            GameManager.instance.Pause(false);
            pausePanel.SetActive(false);
            ShowControlButtons();

        }
    }

}
