/*
 * Level-select button whose state LevelOpener fills before calling Visualize. Visualize sets
 * interactability and colour, activates stars, writes the numbered title and, for completed
 * levels, shows the best score and an m:ss time. Clicking hands attachedLevel and levelNumber to
 * FieldCeller.fieldInstance and then asks it to load the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    public int levelNumber;
    public string levelName;
    public Text levelText;

    public bool completed = false;
    public bool unlocked = false;

    public LevelCoords attachedLevel;

    public int starsEarned = 0;
    public Text scoreText;
    public int bestScore;

    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    public int cheating = 0;
    public Text cheatingText;

    public int bestTime = 0;
    public Text bestTimeText;
    public GameObject bestTimePanel;
    public GameObject cheatingPanel;

    public void Clicked()
    {
        FieldCeller.fieldInstance.levelScript = attachedLevel;
        FieldCeller.fieldInstance.levelNumber = levelNumber;
        FieldCeller.fieldInstance.LoadEmptyScene();
    }

    private void Awake()
    {
        // Captures the label text in Awake, before Visualize adds the number, so repeated
        // Visualize calls do not stack prefixes.
        levelName = levelText.text;
    }

    public void Visualize()
    {
        HighLightenOrDisable();
        CountStars();
        levelText.text = levelNumber + "." + levelName;

        if (completed)
        {
            bestTimePanel.SetActive(true);
            scoreText.text = "Score: " + bestScore;
            int mins, secs;
            // Splits bestTime into whole minutes and seconds through the out parameters.
            GameManager.instance.CalculateTime(bestTime, out mins, out secs);

            string updatedSecs;
            // Pads seconds to two digits: mins 1 and secs 5 display as 1:05.
            if (secs < 10)
            {
                updatedSecs = "0" + secs;
            }
            else
            {
                updatedSecs = secs.ToString();
            }

                bestTimeText.text = mins + ":" + updatedSecs;
        }
    }

    void CountStars()
    {
        // Only turns stars on: values outside 1 to 3 change nothing, and stars that are already
        // active stay on.
        switch(starsEarned)
        {
            case 1:
                star1.SetActive(true);
                break;
            case 2:
                star1.SetActive(true);
                star2.SetActive(true);
                break;
            case 3:
                star1.SetActive(true);
                star2.SetActive(true);
                star3.SetActive(true);
                break;
        }
    }

    void HighLightenOrDisable()
    {
        // Locked buttons become non-interactable and keep their current colours.
        if (!unlocked)
        {
            Disable();
        }
        else
        {
            Enable(completed);
        }
    }

    void Disable()
    {
        GetComponent<Button>().interactable = false;
    }

    void Enable(bool completed)
    {
        // ColorBlock is a struct, so this is a copy that must be assigned back after it is edited.
        ColorBlock btnColors = GetComponent<Button>().colors;
        GetComponent<Button>().interactable = true;
        if (completed)
        {
            // Green for completed levels, red for levels that are unlocked but not completed.
            btnColors.normalColor = new Color(0, 1f, 0, 0.9f);
        }
        else
        {
            btnColors.normalColor = new Color(1f, 0, 0, 0.8f);
        }

        GetComponent<Button>().colors = btnColors;
    }
}
