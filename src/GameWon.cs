/*
 * Animates the win panel. On Awake it fills in the time and cheating text at once and starts two
 * coroutines: one counts the score up, the other reveals up to three stars with sounds. All values
 * are read from FieldCeller.fieldInstance.gameplayVars; the score is read after a half-second
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameWon : MonoBehaviour
{
    public Text scoreText;
    public Text timeText;
    public Text cheatingText;
    public GameObject unlockedStar1,unlockedStar2, unlockedStar3;

    private void Awake()
    {
        StartCoroutine(AnimateScore());
        SetTime();
        SetCheating();
        StartCoroutine(SetStars());
    }

    private IEnumerator AnimateScore()
    {
        yield return new WaitForSeconds(.5f);

        int score = FieldCeller.fieldInstance.gameplayVars.score;
        int proceedingScore = 0;

        // Integer division into 25 parts: 24 steps are shown, then the exact score. Example: 1000
        // gives steps of 40 up to 960, then 1000. Scores under 25 show 0 until the final value.
        int increment = score / 25;

        SoundManager.instance.PlaySound(SoundManager.instance.crackingSound);

        for (int i = 0; i < 24; i++)
        {
            proceedingScore += increment;
            scoreText.text = proceedingScore.ToString();
            yield return new WaitForSeconds(.04f);
        }
        scoreText.text = score.ToString();

    }

    private IEnumerator SetStars()
    {
        int stars = FieldCeller.fieldInstance.gameplayVars.starsEatenAmount;

        // Stars begin after 1.2 s, overlapping the end of the score count, which takes about 0.5 +
        // 0.96 s.
        yield return new WaitForSeconds(1.2f);

        // Stars beyond three are not shown, and each reveal waits 0.6 s.
        if (stars > 0)
        {
            unlockedStar1.SetActive(true);
            SoundManager.instance.PlaySound(SoundManager.instance.star1);
            yield return new WaitForSeconds(.6f);
        }
        if (stars > 1)
        {
            unlockedStar2.SetActive(true);
            SoundManager.instance.PlaySound(SoundManager.instance.star2);
            yield return new WaitForSeconds(.6f);
        }
        if (stars > 2)
        {
            unlockedStar3.SetActive(true);
            SoundManager.instance.PlaySound(SoundManager.instance.star3);
            yield return new WaitForSeconds(.6f);
        }
    }

    private void SetTime()
    {
        int seconds = FieldCeller.fieldInstance.gameplayVars.secondsPassed;
        int minutes;
        int secondsInMinute;
        GameManager.instance.CalculateTime(seconds, out minutes, out secondsInMinute);
        string secondsString;
        // Zero-pads the seconds: 2 minutes and 5 seconds show as 2:05.
        if (secondsInMinute < 10)
        {
            secondsString = "0" + secondsInMinute;
        }
        else
        {
            secondsString = secondsInMinute.ToString();
        }
        timeText.text = minutes + ":" + secondsString;
    }

    private void SetCheating()
    {
        cheatingText.text = FieldCeller.fieldInstance.gameplayVars.cheatingLevel + "%";
    }

}
