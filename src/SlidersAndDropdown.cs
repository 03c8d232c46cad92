/*
 * Settings panel controls. Awake copies the current control type, speed and volumes from
 * GameManager, SoundManager and PlayerData into the widgets. Each change handler writes back to
 * the live manager and to PlayerData. Changes are saved to the device only when no object tagged
 * "Player" exists, so in-level changes are saved later. The camera slider maps 0 to 100 onto an
 * orthographic size range.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class SlidersAndDropdown : MonoBehaviour
{
    public Dropdown mobileControlDropdown;
    public Slider speedSlider, musicSlider, soundSlider;

    public Slider cameraSlider;

    public Toggle askForAdsToggle;
    [HideInInspector] public float minCamSize, maxCamSize;
    [HideInInspector] public float cameraPercentStep;

    private void Awake()
    {
        // Relies on dropdown options being in the enum's order: Swipe 0, Buttons 1, Joystick 2.
        // Setting value here can raise the widgets' change events.
        mobileControlDropdown.value = (int)GameManager.instance.mobileControl;
        speedSlider.value = GameManager.instance.speed;
        musicSlider.value = SoundManager.instance.MusicVolume;
        soundSlider.value = SoundManager.instance.SoundVolume;
        if (askForAdsToggle)
            askForAdsToggle.isOn = PlayerData.instance.askForAds;

    }

    /// <summary>
    /// The step is one percent of the range. For example, min 5 and max 15 give a step of 0.1, and
    /// a current size of 8 puts the slider at 30. Equal sizes give a zero step and a non-finite
    /// slider value.
    /// </summary>
    public void InitCamera(float minSize, float maxSize)
    {
        minCamSize = minSize;
        maxCamSize = maxSize;
        cameraPercentStep = (maxSize - minSize) / 100f;
        cameraSlider.value = (Camera.main.orthographicSize - minSize) / cameraPercentStep;
    }
    public void DropdownChange()
    {
        switch (mobileControlDropdown.value)
        {
            case 0:
                GameManager.instance.mobileControl = MobileControlType.Swipe;
                break;
            case 1:
                GameManager.instance.mobileControl = MobileControlType.Buttons;
                break;
            case 2:
                GameManager.instance.mobileControl = MobileControlType.Joystick;
                break;
        }
        // Refreshes the on-screen buttons only when a ButtonInput exists in the scene.
        if (FindObjectOfType<ButtonInput>())
            FindObjectOfType<ButtonInput>().ShowControlButtons();
        // Stores the dropdown index itself, which matches the enum's int values.
        PlayerData.instance.mobileControlType = mobileControlDropdown.value;

        if (GameObject.FindGameObjectsWithTag("Player").Length == 0)
            PlayerData.instance.SaveToDevice();
    }
    public void SpeedChange()
    {
        GameManager.instance.SetSpeed((int)speedSlider.value);
        PlayerData.instance.GMSpeed = (int)speedSlider.value;
        if (GameObject.FindGameObjectsWithTag("Player").Length == 0)
            PlayerData.instance.SaveToDevice();
    }
    public void MusicVolumeChange()
    {
        SoundManager.instance.MusicVolume = musicSlider.value;
        SoundManager.instance.SetMusicVolume(musicSlider.value);
        PlayerData.instance.MusicVolume = musicSlider.value;
        if (GameObject.FindGameObjectsWithTag("Player").Length == 0)
            PlayerData.instance.SaveToDevice();
    }
    public void SoundVolumeChange()
    {
        SoundManager.instance.SoundVolume = soundSlider.value;
        SoundManager.instance.SetSFXVolume(soundSlider.value);
        PlayerData.instance.SoundVolume = soundSlider.value;
        if (GameObject.FindGameObjectsWithTag("Player").Length == 0)
            PlayerData.instance.SaveToDevice();
    }
    /// <summary>
    /// Inverse of InitCamera: slider 30 with min 5 and step 0.1 gives size 8. This size is not
    /// stored in PlayerData.
    /// </summary>
    public void CameraSizeChange()
    {
        Camera.main.orthographicSize = minCamSize + cameraPercentStep * cameraSlider.value;
    }

    public void AskForAdsToggleChange()
    {
        // Unlike the other handlers, this one saves even while a Player exists.
        PlayerData.instance.askForAds = askForAdsToggle.isOn;
        PlayerData.instance.SaveToDevice();
    }
}
