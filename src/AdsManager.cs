/*
 * Keeps one Appodeal ad manager alive across scenes and pays out rewards for watched videos.
 * ShowRewardedVideo stores the reward type and amount before showing the video. When the SDK
 * reports the video finished, GiftGoodsForAdd grants that stored reward. Closing an interstitial
 * or skippable video, or a rewarded video failing to load, unpauses the game through GameManager.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;
using UnityEngine.Events;

public class AdsManager : MonoBehaviour, IInterstitialAdListener, IRewardedVideoAdListener, ISkippableVideoAdListener
{
  /// <summary>
  /// Reward for the next finished rewarded video, matched against "Ressurection", "Teleport",
  /// "CellRemoval", "Currency" and "Gems"; any other value grants nothing but still saves.
  /// </summary>
  public string typeOfGood = "Currency";

  public int goodAmount = 5;

  public static AdsManager instance = null;

  private void Start()
  {
    string appKey = "YOUR_APPODEAL_APP_KEY";
    Appodeal.disableLocationPermissionCheck();
    Appodeal.confirm(Appodeal.SKIPPABLE_VIDEO);
    Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO | Appodeal.SKIPPABLE_VIDEO);
    Appodeal.setInterstitialCallbacks(this);
    Appodeal.setRewardedVideoCallbacks(this);
    Appodeal.setSkippableVideoCallbacks(this);
  }

  public void SetGood(string type, int amount)
  {
    typeOfGood = type;
    goodAmount = amount;
  }

  /// <summary>
  /// Grants the stored reward and saves it. Then, only if a BuffsController is in the scene, it
  /// refreshes that UI and uses the buff at once. For "Currency" with goodAmount 5 and a balance of
  /// 20, the balance becomes 25.
  /// </summary>
  public void GiftGoodsForAdd()
  {
    switch(typeOfGood)
    {
      case "Ressurection":
        PlayerData.instance.ressurectionBuffsAmount++;
        break;

      case "Teleport":
        PlayerData.instance.teleportBuffsAmount++;
        break;

      case "CellRemoval":
        PlayerData.instance.destroyCellBuffsAmount++;
        break;

      case "Currency":
        PlayerData.instance.Currency += goodAmount;
        if (FindObjectOfType<BuyController>()) FindObjectOfType<BuyController>().ShowAtUI();
        break;
    }
    PlayerData.instance.SaveToCloudAndDevice();

    if (FindObjectOfType<BuffsController>())
    {
      FindObjectOfType<BuffsController>().UpdateUI();
      switch(typeOfGood)
      {
        case "Ressurection":
          FindObjectOfType<BuffsController>().Ressurect(true);
          break;

        case "Teleport":
          FindObjectOfType<BuffsController>().TPButton();
          break;

        case "CellRemoval":
          FindObjectOfType<BuffsController>().CRButton();
          break;

        // "Gems" is not matched in the first switch; here 5 currency is added before BuyGems, and
        // only when a BuffsController exists.
        case "Gems":
          PlayerData.instance.Currency += 5;
          FieldCeller.fieldInstance.gameplayVars.BuyGems();
          break;
      }
    }
  }

  private void Awake()
  {
    // The first instance stays as the singleton, and any later copy destroys its own GameObject.
    if (instance == null) { instance = this; }
    else if (instance != this) { Destroy(gameObject); }
    DontDestroyOnLoad(gameObject);
  }

  public void ShowRewardedVideo(string rewardType, int rewardAmount)
  {
    SetGood(rewardType, rewardAmount);
    ShowRewardedAd();
  }

  private void ShowRewardedAd()
  {
    // When no rewarded video is loaded, nothing is granted: the game is unpaused, and a pending
    // resurrection is resolved with false.
    if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
    {
      Debug.Log("Showing add for reward");
      Appodeal.show(Appodeal.REWARDED_VIDEO);
    }
    else
    {
      GameManager.instance.Pause(false);
      if (typeOfGood == "Ressurection") FindObjectOfType<BuffsController>().Ressurect(false);
    }
  }

  public void ShowSkipableAd()
  {
    // Tries an interstitial first and falls back to a skippable video; if neither is loaded,
    // nothing is shown.
    if (Appodeal.isLoaded(Appodeal.INTERSTITIAL)) Appodeal.show(Appodeal.INTERSTITIAL);
    else if (Appodeal.isLoaded(Appodeal.SKIPPABLE_VIDEO)) Appodeal.show(Appodeal.SKIPPABLE_VIDEO);
  }

  #region Interstitial callback handlers

  public void onInterstitialLoaded() { print("Interstitial loaded"); }

  public void onInterstitialFailedToLoad() { print("Interstitial failed"); }

  public void onInterstitialShown() { print("Interstitial opened"); }

  public void onInterstitialClosed() { GameManager.instance.Pause(false); }

  public void onInterstitialClicked() { print("Interstitial clicked"); }
  #endregion

  #region SkippableVideo callback handlers

  public void onSkippableVideoLoaded() { print("Skippable Video loaded"); }

  public void onSkippableVideoFailedToLoad() { print("Skippable Video failed"); }

  public void onSkippableVideoShown() { print("Skippable Video opened"); }

  public void onSkippableVideoClosed() { GameManager.instance.Pause(false); }

  public void onSkippableVideoFinished() { print("Skippable Video finished"); }
  #endregion

  #region Rewarded Video callback handlers

  public void onRewardedVideoLoaded() { print("Rewarded Video loaded"); }

  public void onRewardedVideoFailedToLoad() { GameManager.instance.Pause(false); }

  public void onRewardedVideoShown() { print("Rewarded Video opened"); }

  public void onRewardedVideoClosed() { }

  /// <summary>
  /// The SDK's amount and name are not used; the reward comes from the values stored by SetGood.
  /// </summary>
  public void onRewardedVideoFinished(int amount, string name) { GiftGoodsForAdd(); }
  #endregion
}
