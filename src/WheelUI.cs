/*
 * Drives the wheel screen's labels. Every frame it shows either the free-spin state or a countdown
 * to the next free spin along with the current spin price. After a spin, WheelPrizer calls
 * PrizeShower or WonNothing to show the reward's sprite and amount or the no-prize message; Awake
 * hides both until then.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelUI : MonoBehaviour
{
    public GameObject nextSpinObj, nextSpinDateObj, freeSpinNowObj;
    public Text nextSpinText, nextSpinDate, freeSpinNow;
    public GameObject congratzObj;
    public GameObject rewardObj;
    public Text congratzText;
    public Text rewardAmount;
    public GameObject rewardImgObj;
    public Image rewardImg;
    public GameObject spinPriceObj;
    public GameObject starObj;
    public GameObject freePriceObj;
    public Text spinPrice;
    public Image starPrice;
    public Text freePrice;
    public GameObject wonNothingText;

    void Awake()
    {
        congratzObj.SetActive(false);
        rewardImgObj.SetActive(false);
        rewardObj.SetActive(false);
        wonNothingText.SetActive(false);
    }

    void Update()
    {
        Init();
    }

    public void Init()
    {
        SpinTimeInit();
    }

    void SpinTimeInit()
    {
        if(System.DateTime.Now>=PlayerData.instance.nextSpinDate)
        {
            freeSpinNowObj.SetActive(true);
            nextSpinDateObj.SetActive(false);
            nextSpinObj.SetActive(false);
            spinPriceObj.SetActive(false);
            starObj.SetActive(false);
            freePriceObj.SetActive(true);

            // Reset every frame while a free spin is available, so the cost returns to 10 whenever
            // the free spin becomes available.
            PlayerData.instance.spinCost = 10;
        }
        else
        {
            freeSpinNowObj.SetActive(false);
            nextSpinDateObj.SetActive(true);
            nextSpinObj.SetActive(true);

            //hh:mm:ss
            System.TimeSpan timeLeftBeforeSpinAvailable = PlayerData.instance.nextSpinDate - System.DateTime.Now;
            // The parts are not zero-padded: 5 hours, 3 minutes and 9 seconds shows as 5:3:9.
            // TimeSpan.Hours leaves out whole days.
            nextSpinDate.text = timeLeftBeforeSpinAvailable.Hours + ":" + timeLeftBeforeSpinAvailable.Minutes + ":" + timeLeftBeforeSpinAvailable.Seconds;

            spinPriceObj.SetActive(true);
            spinPrice.text = PlayerData.instance.spinCost.ToString();
            starObj.SetActive(true);
            freePriceObj.SetActive(false);
        }
    }

    public void PrizeShower(WheelItem item)
    {
        wonNothingText.SetActive(false);
        congratzObj.SetActive(true);
        rewardImgObj.SetActive(true);
        rewardObj.SetActive(true);
        // Reuses the item's own sprite and amount label, so the shown reward matches what
        // WheelPrizer compared.
        rewardImg.sprite = item.img.sprite;
        rewardAmount.text = item.amount.text;
    }

    public void WonNothing()
    {
        congratzObj.SetActive(false);
        rewardImgObj.SetActive(false);
        rewardObj.SetActive(false);
        wonNothingText.SetActive(true);
    }
}
