/*
 * Holds the per-level gameplay state of a grid game and decides how a level ends. Awake resets the
 * counters and refreshes the UI, registers this object with FieldCeller.fieldInstance as
 * gameplayVars, runs the field's Setup, and then snapshots the player's buff and currency totals.
 * During play other code calls Eat, DamagePlayer and AfterMove. AfterMove counts the turn, opens
 * the door once enough gems are eaten, recomputes the score and calls GameWon when the player
 * stands on the door. GameWon records progress and best results and saves PlayerData, while
 * StartCounting runs a one-second timer whose seconds feed into the score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayVariables : MonoBehaviour
{
    //IMPORTANT!!! Used for initialization of Dictionaries in other parts of the program
    public Dictionary<Vector2, GameObject> cellsDict = new Dictionary<Vector2, GameObject>();
    public Dictionary<Vector2, GameObject> dropDict = new Dictionary<Vector2, GameObject>();
    public Dictionary<Vector2, GameObject> allDict = new Dictionary<Vector2, GameObject>();
    public Dictionary<Vector2, GameObject> blockDict = new Dictionary<Vector2, GameObject>();
    public Dictionary<Vector2, GameObject> thunderCloudsDict = new Dictionary<Vector2, GameObject>();
    public Dictionary<Vector2, GameObject> pipesDict = new Dictionary<Vector2, GameObject>();
    public Dictionary<Vector2, GameObject> enemiesDict = new Dictionary<Vector2, GameObject>();
    public Dictionary<Vector2, GameObject> distanceBombDict = new Dictionary<Vector2, GameObject>();

    public bool playerMoveFinished;
    /// <summary>
    /// Health is kept in half-units: the label shows twice this value, rounded, so 50 displays as
    /// 100.
    /// </summary>
    public float playerHealth;

    public int bombsEatenAmount;
    public int targetGemsAmount;
    public int gemsEatenAmount;
    public int starsEatenAmount;
    public int cloudsEatenAmount;
    public int turnsMade;
    /// <summary>
    /// IncreaseCheating caps this at 100. It is shown as a percentage on the win panel and stored
    /// as a per-level best, where lower is better.
    /// </summary>
    public int cheatingLevel;

    public int score;

    public bool doorOpen;

    public BuffsController buffs;

    public GameObject winPanel;
    public GameObject losePanel;

    public Text gemsText;
    public Text eatableBombsAmount;

    public Text healthText;

    public int averageSecondsToComplete;
    public int secondsPassed;

    /// <summary>
    /// Buff and currency totals copied from PlayerData at the end of Awake, after the field's Setup
    /// has run.
    /// </summary>
    public int startingRessurections, startingTPs, startingCellRemovals, startingMoveSpeed, startingCurrency;

    public GameState gameState;

    private void Awake()
    {
        // Unpauses at the start of each level; GameWon pauses the game again.
        gameState = GameState.Playing;
        GameManager.instance.Pause(false);

        // Looked up before InitVariables, because DamagePlayer would call buffs.OfferRessurection
        // if health ended at zero or below.
        buffs = FindObjectOfType<BuffsController>();
        buffs.UpdateUI();

        // Must run before ShowGemsUI, since it loads the target the label shows, giving
        // "0/target".
        InitVariables();

        ShowGemsUI();

        ShowEatableBombsAmount();

        // Registering before Setup lets the field and the win panel reach this object through
        // FieldCeller.fieldInstance.gameplayVars.
        FieldCeller.fieldInstance.gameplayVars = this;
        FieldCeller.fieldInstance.Setup();

        startingCellRemovals = PlayerData.instance.destroyCellBuffsAmount;
        startingTPs = PlayerData.instance.teleportBuffsAmount;
        startingRessurections = PlayerData.instance.ressurectionBuffsAmount;
        startingMoveSpeed = PlayerData.instance.moveSpeedBuffsAmount;
        startingCurrency = PlayerData.instance.Currency;
    }

    public void InitVariables()
    {
        playerMoveFinished = false;
        playerHealth = 0f;
        // Negative damage heals without the hurt sound: health goes from 0 to 50 and the label
        // shows 100.
        DamagePlayer(-50);
        turnsMade = 0;
        bombsEatenAmount = 0;
        cloudsEatenAmount = 0;
        starsEatenAmount = 0;
        gemsEatenAmount = 0;
        score = 0;

        averageSecondsToComplete = 0;
        secondsPassed = 0;

        doorOpen = false;

        // Needs FieldCeller.fieldInstance.levelScript to be assigned already, because Awake calls
        // this before the field's Setup.
        targetGemsAmount = FieldCeller.fieldInstance.levelScript.targetGemsAmount;

        averageSecondsToComplete = FieldCeller.fieldInstance.levelScript.averageSecondsToComplete;
    }

    public void AfterMove()
    {
        // Counted before CalculateScore so that the current move already costs its 2 points.
        turnsMade++;
        RecalculateDoor();
        CalculateScore();
        // Positions must be exactly equal, so the win triggers only when the player's transform
        // lands precisely on the door's.
        if (GameManager.instance.Player.transform.position == GameManager.instance.Door.transform.position)
        {
            GameWon();
        }
    }

    void RecalculateDoor()
    {
        // Once gemsEatenAmount reaches targetGemsAmount the door stays open, since nothing here
        // closes it. OpenDoor is called again on every later move.
        if (gemsEatenAmount - targetGemsAmount >= 0)
        {
            doorOpen = true;
            GameManager.instance.Door.GetComponent<Door>().OpenDoor();
        }
    }

    public void Eat(GameObject gameObj)
    {
        // The tag checks are independent. An object with none of these tags only refreshes the
        // gems label at the end.
        if (gameObj.tag == "Gem")
        {
            gemsEatenAmount++;
            SoundManager.instance.PlaySound(SoundManager.instance.gemPickUp);
            // Plays only on the exact count. If BuyGems moves the count past the target (2 of 4
            // plus 3 gives 5), this sound never plays.
            if(gemsEatenAmount == targetGemsAmount)
            {
                SoundManager.instance.PlaySound(SoundManager.instance.happy);
            }
        }
        if (gameObj.tag == "Cloud")
        {
            cloudsEatenAmount++;
            SoundManager.instance.PlaySound(SoundManager.instance.eat);
        }
        if (gameObj.tag == "EatableBomb")
        {
            bombsEatenAmount++;
            ShowEatableBombsAmount();
            SoundManager.instance.PlaySound(SoundManager.instance.eatBomb);
        }
        if (gameObj.tag == "Star")
        {
            starsEatenAmount++;
            SoundManager.instance.PlaySound(SoundManager.instance.starPickUp);
        }
        ShowGemsUI();
    }

    public void ShowEatableBombsAmount()
    {
        eatableBombsAmount.text = bombsEatenAmount.ToString();
    }

    void ShowGemsUI()
    {
        gemsText.text = gemsEatenAmount + "/" + targetGemsAmount;
    }

    public void BuyGems()
    {
        // Trades 5 currency for 3 gems; RecalculateDoor sees the new count on the next AfterMove.
        PlayerData.instance.Currency -= 5;
        gemsEatenAmount += 3;
        ShowGemsUI();
    }

    public void DamagePlayer(float damage)
    {
        if(damage > 0)
        {
            SoundManager.instance.PlaySound(SoundManager.instance.hurt);
        }
        playerHealth -= damage;
        // The label shows double the health, rounded: 12.3 shows 25.
        healthText.text = Mathf.RoundToInt(playerHealth*2).ToString();
        // At zero or below, the resurrection offer is handed to BuffsController instead of ending
        // the level here.
        if (playerHealth <= 0)
        {
            buffs.OfferRessurection();
        }
    }

    /// <summary>
    /// Sets health without the sound or the resurrection check that DamagePlayer performs.
    /// </summary>
    public void SetPlayerHealth(float health)
    {
        Debug.Log(health);
        playerHealth = health;
        healthText.text = Mathf.RoundToInt(playerHealth * 2).ToString();
    }

    public void GameLost()
    {
        // The score is computed and logged but, unlike in GameWon, not stored in PlayerData.
        CalculateScore();
        Debug.Log(score);

        // This is the same object, since Awake registered it with FieldCeller.
        FieldCeller.fieldInstance.gameplayVars.playerMoveFinished=false;

        losePanel.SetActive(true);
    }

    public void GameWon()
    {
        SoundManager.instance.PlaySound(SoundManager.instance.happy);
        // Pausing also stops CountDown from adding seconds.
        gameState = GameState.Won;
        winPanel.SetActive(true);
        GameManager.instance.Pause(true);

        //Turn off joystick and joystick borders
        FindObjectOfType<ButtonInput>().joyBorders.SetActive(false);
        FindObjectOfType<ButtonInput>().joystick.SetActive(false);

        //Record score to level scores, recalculate stars
        if (FieldCeller.fieldInstance.levelNumber < GameManager.instance.levels.Count)
        {
            //Let player skip a level if he has climbed the top
            if ((PlayerData.instance.levelsUnlockedList.Contains(FieldCeller.fieldInstance.levelNumber + 1)) && (!PlayerData.instance.levelsCompletedList.Contains(FieldCeller.fieldInstance.levelNumber)))
            {
                // Example: winning level 3 for the first time while level 4 is already unlocked
                // adds a skip instead of unlocking level 4 again.
                PlayerData.instance.levelSkips++;
            }
            //unlock new levels in opposite case
            else if(!PlayerData.instance.levelsCompletedList.Contains(FieldCeller.fieldInstance.levelNumber))
            {
                // Only the first win of a level unlocks the next one; replays change nothing here.
                PlayerData.instance.levelsUnlockedList.Add(FieldCeller.fieldInstance.levelNumber + 1);
            }
        }

        // Added after the checks above, because they test whether this is the first win.
        if(!PlayerData.instance.levelsCompletedList.Contains(FieldCeller.fieldInstance.levelNumber))
        {
            PlayerData.instance.levelsCompletedList.Add(FieldCeller.fieldInstance.levelNumber);
        }

        // Recalculate score
        int previousBest = 0;
        if (PlayerData.instance.levelsScoreDict.ContainsKey(FieldCeller.fieldInstance.levelNumber))
        {
            previousBest = PlayerData.instance.levelsScoreDict[FieldCeller.fieldInstance.levelNumber];
            if (score > previousBest)
            {
                // Remove followed by Add replaces the stored value; a higher score is better.
                PlayerData.instance.levelsScoreDict.Remove(FieldCeller.fieldInstance.levelNumber);
                PlayerData.instance.levelsScoreDict.Add(FieldCeller.fieldInstance.levelNumber, score);
            }
        }
        else
        {
            PlayerData.instance.levelsScoreDict.Add(FieldCeller.fieldInstance.levelNumber, score);
        }

        // Recalculate time passed
        previousBest = 0;
        if (PlayerData.instance.levelsTimeDict.ContainsKey(FieldCeller.fieldInstance.levelNumber))
        {
            previousBest = PlayerData.instance.levelsTimeDict[FieldCeller.fieldInstance.levelNumber];
            // For time, lower is better.
            if (secondsPassed < previousBest)
            {
                PlayerData.instance.levelsTimeDict.Remove(FieldCeller.fieldInstance.levelNumber);
                PlayerData.instance.levelsTimeDict.Add(FieldCeller.fieldInstance.levelNumber, secondsPassed);
            }
        }
        else
        {
            PlayerData.instance.levelsTimeDict.Add(FieldCeller.fieldInstance.levelNumber, secondsPassed);
        }

        // Recalculate amount of stars eaten
        previousBest = 0;
        if (PlayerData.instance.levelsStarsDict.ContainsKey(FieldCeller.fieldInstance.levelNumber))
        {
            previousBest = PlayerData.instance.levelsStarsDict[FieldCeller.fieldInstance.levelNumber];
            // For stars, more is better.
            if (starsEatenAmount > previousBest)
            {
                PlayerData.instance.levelsStarsDict.Remove(FieldCeller.fieldInstance.levelNumber);
                PlayerData.instance.levelsStarsDict.Add(FieldCeller.fieldInstance.levelNumber, starsEatenAmount);
            }
        }
        else
        {
            PlayerData.instance.levelsStarsDict.Add(FieldCeller.fieldInstance.levelNumber, starsEatenAmount);
        }

        // Recalculate amount of cheated cells
        previousBest = 0;
        if (PlayerData.instance.levelsCheatDict.ContainsKey(FieldCeller.fieldInstance.levelNumber))
        {
            previousBest = PlayerData.instance.levelsCheatDict[FieldCeller.fieldInstance.levelNumber];
            // For cheating, lower is better.
            if (cheatingLevel < previousBest)
            {
                PlayerData.instance.levelsCheatDict.Remove(FieldCeller.fieldInstance.levelNumber);
                PlayerData.instance.levelsCheatDict.Add(FieldCeller.fieldInstance.levelNumber, cheatingLevel);
            }
        }
        else
        {
            PlayerData.instance.levelsCheatDict.Add(FieldCeller.fieldInstance.levelNumber, cheatingLevel);
        }

        // Saves all progress, unlock and best-result changes in one call.
        PlayerData.instance.SaveToCloudAndDevice();
    }

    /// <summary>
    /// Score depends on the time left compared to the average time for the level,
    /// the clouds, extra gems, bombs and stars eaten, minus the turns made.
    /// </summary>
    void CalculateScore()
    {
        // The time bonus is never negative: finishing after the average gives zero.
        int secondsLeft = averageSecondsToComplete - secondsPassed;

        if(secondsLeft<= 0)
        {
            secondsLeft = 0;
        }

        // Example: average 120 s, 90 s passed, 2 clouds, 6 gems of target 5, 1 bomb, 2 stars and
        // 50 turns give 300 + 40 + 100 + 200 + 1000 - 100 = 1540. Gems below the target subtract
        // 100 each.
        score = secondsLeft * 10 + cloudsEatenAmount * 20 + (gemsEatenAmount - targetGemsAmount) * 100 + bombsEatenAmount * 200 + starsEatenAmount * 500 - turnsMade * 2;
    }
    /// <summary>
    /// These public methods are used for counting score and
    /// to set value of time played per level
    /// </summary>
    public void StartCounting()
    {
        // Each call starts its own self-repeating chain, so every extra call adds another second
        // per real second.
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        yield return new WaitForSeconds(1);
        // While paused, the chain keeps running but skips the increment.
        if (!GameManager.instance.paused)
        {
            secondsPassed++;
        }
        // Restarts itself indefinitely; the chain ends only when the GameObject is deactivated or
        // destroyed.
        StartCounting();
    }

    public void IncreaseCheating(int value)
    {
        cheatingLevel += value;
        // Caps the total at 100: 95 plus 10 gives 100.
        cheatingLevel = cheatingLevel >= 100 ? 100 : cheatingLevel;
    }

}
