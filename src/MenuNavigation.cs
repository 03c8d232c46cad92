/*
 * Handles menu and in-level UI buttons: toggling panels, loading scenes, switching language, and
 * Google Play cloud-save choices, with PlayerData changes saved through SaveToDevice. Replaying a
 * level always restores the buff counts and currency to the starting values in FieldCeller's
 * gameplayVars; leaving for the menu does so only during play. PlayNextLevel advances only when
 * GameManager's levels contains the next number. Replay and next level may show a skippable ad
 * before loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuNavigation : MonoBehaviour
{
    public GameObject OptionsPanel;
    public GameObject WheelPanel;
    public GameObject TutorialPanel;
    public GameObject QuitPanel;
    public GameObject GPSAcceptionPanel;
    public Text currency;
    public GameObject nextLevelButton;

    public GameObject backToMenuConfirmPanel;
    public GameObject replayLevelConfirmPanel;

    private void Awake()
    {
        ShowCurrency();
    }

    /// <summary>
    /// Does nothing when the Text or PlayerData is missing, so the Awake call is harmless in scenes
    /// without them.
    /// </summary>
    public void ShowCurrency()
    {
        if (currency && PlayerData.instance)
        {
            currency.text = PlayerData.instance.Currency.ToString();
        }
    }

    public void ShowWheelPanel(bool tf)
    {
        WheelPanel.SetActive(tf);
    }

    /// <summary>
    /// The panel is activated first because FindObjectOfType skips inactive objects; Init then
    /// resets the tutorial to its first page.
    /// </summary>
    public void ShowTutorialPanel(bool tf)
    {
        TutorialPanel.SetActive(tf);
        if (tf)
        {
            FindObjectOfType<TutorialShower>().Init();
        }
    }

    public void OpenScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void ShowOptionsPanel(bool tf)
    {
        OptionsPanel.SetActive(tf);
    }

    public void ShowQuitPanel(bool tf)
    {
        QuitPanel.SetActive(tf);
    }

    /// <summary>
    /// Closing the panel counts as answering the first-launch prompt, so firstLaunch is cleared and
    /// saved; opening it changes no data.
    /// </summary>
    public void ShowGPSPanel(bool tf)
    {
        if (!tf)
        {
            PlayerData.instance.firstLaunch = false;
            PlayerData.instance.SaveToDevice();
        }
        GPSAcceptionPanel.SetActive(tf);
    }

    /// <summary>
    /// Either answer clears firstLaunch; accepting also runs InitGPG before saving.
    /// </summary>
    public void AcceptGPGCloud(bool tf)
    {
        PlayerData.instance.firstLaunch = false;
        if (tf)
        {
            PlayerData.instance.useGoogleCloud = true;
            PlayerData.instance.InitGPG();
            PlayerData.instance.SaveToDevice();
        }
        else
        {
            PlayerData.instance.useGoogleCloud = false;
            PlayerData.instance.SaveToDevice();
        }

        GPSAcceptionPanel.SetActive(false);
    }

    public void ConnectToGP()
    {
        PlayerData.instance.useGoogleCloud = true;
        PlayerData.instance.InitGPG();
        PlayerData.instance.SaveToDevice();
    }

    public void DisconnectFromGP()
    {
        PlayerData.instance.useGoogleCloud = false;
        PlayerData.instance.SignOutUser();
        PlayerData.instance.SaveToDevice();
    }

    public void LoadFromGP()
    {
        PlayerData.instance.LoadGame();
    }

    public void CloseApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Toggles language between 0 and 1; any other stored value is left as it is but still saved.
    /// </summary>
    public void ChangeLanguage()
    {
        if (PlayerData.instance.language == 0)
        {
            PlayerData.instance.language = 1;
            LocalizationManager.instance.ChangeLanguage(1);
        }
        else if (PlayerData.instance.language == 1)
        {
            PlayerData.instance.language = 0;
            LocalizationManager.instance.ChangeLanguage(0);
        }
        PlayerData.instance.SaveToDevice();
    }

    public void BackToMenuAccept()
    {
        // Starting values are restored only during play; in any other state the current values are
        // saved unchanged.
        if (FieldCeller.fieldInstance.gameplayVars.gameState == GameState.Playing)
        {
            PlayerData.instance.ressurectionBuffsAmount = FieldCeller.fieldInstance.gameplayVars.startingRessurections;
            PlayerData.instance.teleportBuffsAmount = FieldCeller.fieldInstance.gameplayVars.startingTPs;
            PlayerData.instance.destroyCellBuffsAmount = FieldCeller.fieldInstance.gameplayVars.startingCellRemovals;
            PlayerData.instance.moveSpeedBuffsAmount = FieldCeller.fieldInstance.gameplayVars.startingMoveSpeed;
            PlayerData.instance.Currency = FieldCeller.fieldInstance.gameplayVars.startingCurrency;
        }
        PlayerData.instance.SaveToDevice();
        OpenScene("Levels");
    }

    public void ReplayLevelButton(bool tf)
    {
        replayLevelConfirmPanel.SetActive(tf);
    }

    public void BackToLevelMenuButton(bool tf)
    {
        backToMenuConfirmPanel.SetActive(tf);
    }

    public void ReplayLevelConfirm()
    {
        // Unlike BackToMenuAccept, restores the starting values whatever the game state, then
        // reloads through LoadEmptyScene.
        PlayerData.instance.ressurectionBuffsAmount = FieldCeller.fieldInstance.gameplayVars.startingRessurections;
        PlayerData.instance.teleportBuffsAmount = FieldCeller.fieldInstance.gameplayVars.startingTPs;
        PlayerData.instance.destroyCellBuffsAmount = FieldCeller.fieldInstance.gameplayVars.startingCellRemovals;
        PlayerData.instance.moveSpeedBuffsAmount = FieldCeller.fieldInstance.gameplayVars.startingMoveSpeed;
        PlayerData.instance.Currency = FieldCeller.fieldInstance.gameplayVars.startingCurrency;
        PlayerData.instance.SaveToDevice();
        ChanceOfAdd();
        FieldCeller.fieldInstance.LoadEmptyScene();
    }

    public void PlayNextLevel()
    {
        Debug.Log(GameManager.instance.levels.Count);

        // When levelNumber + 1 has no entry, the next-level button is disabled and nothing loads.
        if (!GameManager.instance.levels.ContainsKey(FieldCeller.fieldInstance.levelNumber + 1))
        {
            nextLevelButton.GetComponent<Button>().interactable = false;
            return;
        }
        else
        {
            // levelScript is read from the next entry before levelNumber is incremented, so both
            // refer to the same level.
            FieldCeller.fieldInstance.levelScript = GameManager.instance.levels[FieldCeller.fieldInstance.levelNumber + 1].attachedLevel;
            FieldCeller.fieldInstance.levelNumber++;
            ChanceOfAdd();
            FieldCeller.fieldInstance.LoadEmptyScene();
        }
    }

    public void ChanceOfAdd()
    {
        if (!PlayerData.instance.ShowAdds)
            return;
        // Random.Range with int bounds gives 1 to 4, so when ads are on a skippable ad shows about
        // one time in four.
        int rnd = UnityEngine.Random.Range(1, 5);
        if (rnd == 1)
            AdsManager.instance.ShowSkipableAd();
    }
}
