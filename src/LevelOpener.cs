/*
 * Moves level progress between PlayerData and the level-select buttons. SetButtons rebuilds
 * GameManager.instance.levels from every object tagged LevelButton, copies unlock and completion
 * data onto each button and calls Visualize. SaveButtons does the reverse: it clears the
 * PlayerData collections and refills them from button state. SkipLevel delegates to PlayerData and
 * refreshes the skip counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelOpener : MonoBehaviour
{
    public Text skipText;

    private void Start()
    {
        skipText.text = PlayerData.instance.levelSkips.ToString();
        SetButtons();
    }

    public void SkipLevel()
    {
        PlayerData.instance.SkipLevel();
        // Reread after the call, since PlayerData.SkipLevel may change levelSkips.
        skipText.text = PlayerData.instance.levelSkips.ToString();
    }

    public void SetButtons()
    {
        // Cleared first so a second call rebuilds the collection rather than adding the same level
        // numbers again.
        GameManager.instance.levels.Clear();
        foreach (GameObject bt in GameObject.FindGameObjectsWithTag("LevelButton"))
        {
            LevelButton button = bt.GetComponent<LevelButton>();
            GameManager.instance.levels.Add(button.levelNumber, button);

            // Completion data is read only for unlocked levels, so a level that is completed but
            // not unlocked still shows as locked.
            if (PlayerData.instance.levelsUnlockedList.Contains(button.levelNumber))
            {
                button.unlocked = true;

                if (PlayerData.instance.levelsCompletedList.Contains(button.levelNumber))
                {
                    button.completed = true;
                    // A completed level is expected to have an entry in all four collections keyed
                    // by its level number.
                    button.starsEarned = PlayerData.instance.levelsStarsDict[button.levelNumber];
                    button.bestScore = PlayerData.instance.levelsScoreDict[button.levelNumber];
                    button.cheating = PlayerData.instance.levelsCheatDict[button.levelNumber];
                    button.bestTime = PlayerData.instance.levelsTimeDict[button.levelNumber];
                }
            }
            button.Visualize();
        }
    }

    public void SaveButtons()
    {
        // A full rebuild: afterwards the saved progress reflects only the buttons found in this
        // scene.
        PlayerData.instance.levelsUnlockedList.Clear();
        PlayerData.instance.levelsCompletedList.Clear();
        PlayerData.instance.levelsStarsDict.Clear();
        PlayerData.instance.levelsScoreDict.Clear();
        PlayerData.instance.levelsCheatDict.Clear();
        PlayerData.instance.levelsTimeDict.Clear();


        foreach (GameObject bt in GameObject.FindGameObjectsWithTag("LevelButton"))
        {
            LevelButton button = bt.GetComponent<LevelButton>();

            if (button.unlocked)
            {
                PlayerData.instance.levelsUnlockedList.Add(button.levelNumber);
                // Completion details are written only for unlocked buttons, matching the nesting
                // SetButtons uses when reading them back.
                if (button.completed)
                {
                    PlayerData.instance.levelsCompletedList.Add(button.levelNumber);
                    PlayerData.instance.levelsStarsDict.Add(button.levelNumber, button.starsEarned);
                    PlayerData.instance.levelsScoreDict.Add(button.levelNumber, button.bestScore);
                    PlayerData.instance.levelsCheatDict.Add(button.levelNumber, button.cheating);
                    PlayerData.instance.levelsTimeDict.Add(button.levelNumber, button.bestTime);
                }
            }
        }
    }
}
