/*
 * Runs a rewarded-video shop by tying dialogs, lock items, time-based items and a saved currency
 * to AdMob's shown and not-shown events, reached through the static Instance. Awake subscribes
 * fixed handlers that play a sound and close every dialog, then loads the currency from
 * PlayerPrefs; OnDisable removes those handlers. Before requesting a video, each dialog's Yes
 * method attaches one extra handler: VideoReward, a lock item's Unlock or a time-based item's
 * OnVideoShown. The Close and Clear methods detach that handler again, so a later video does not
 * trigger it. Shop lock items are paid for with the currency through ShopLockDialogYes instead of
 * a video.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//Simple script to show rewarded video.



public class RewardedVideoController : MonoBehaviour
{
	//A delegate for video reward.
	public delegate void RVLoadedEvent();
	/// <summary>
	/// Raised from Start, after Awake has set Instance and loaded the currency.
	/// </summary>
	public static event RVLoadedEvent OnRewardedVideoControllerLoad;
	public static RewardedVideoController Instance;

#pragma warning disable 0414
    [Header("Clear All Player Prefs")]
	public bool clearPrefsOnStart = false;

    [Header("LockItem Settings")]
    public LockItem currentLockItem;

    [Header("Shop Settings")]
    public List<LockItem> lockItems = new List<LockItem>();
    public int currency = 0;
    public UILabel currencyLabel;
    public UILabel currentLockItemPriceLabel;
    public UILabel buyPriceLabel;

    [Header("Simple Lock UI")]
    public GameObject simpleLockUI;
    public GameObject simpleLockDialogUI;

    [Header("Shop Lock UI")]
    public GameObject shopLockUI;
    public GameObject shopLockDialogUI;

    [Header("Reward Settings")]
    public int videoRewardAmount = 300;
    public GameObject rewardDialogUI;
    public UILabel rewardAmountLabel;
    TimeBasedItem currentTimeBasedItem;

    [Header("Audio Settings")]
    public AudioClip successSound;
    public AudioClip denySound;
    private AudioSource aSource;

	//Give the reward for a watched video.
	public void VideoReward() 
	{
        // Only RewardDialogYes attaches this to OnRewardedVideoShown and CloseRewardDialog
        // detaches it, so videos shown for lock or time-based items add nothing.
        AddCurrency(videoRewardAmount);
    }

    //Unsubscribe from AdMob events like a successful or deny show
    void OnDisable()
    {
        //Success case
        AdMob.OnRewardedVideoShown -= PlaySuccess;
        AdMob.OnRewardedVideoShown -= CloseRewardDialog;
        AdMob.OnRewardedVideoShown -= CloseSimpleLockDialog;
        AdMob.OnRewardedVideoShown -= CloseShopLockDialog;
        //Deny case
        AdMob.OnRewardedVideoNotShown -= PlayDeny;
        AdMob.OnRewardedVideoNotShown -= CloseRewardDialog;
        AdMob.OnRewardedVideoNotShown -= CloseSimpleLockDialog;
        AdMob.OnRewardedVideoNotShown -= CloseShopLockDialog;
        AdMob.OnRewardedVideoShown -= VideoReward;
    }

    //Subscribe to AdMob events like a successful or deny show
    void Awake()
    {
        Instance = this;

        //Success case
        AdMob.OnRewardedVideoShown += PlaySuccess;
        AdMob.OnRewardedVideoShown += CloseRewardDialog;
        AdMob.OnRewardedVideoShown += CloseSimpleLockDialog;
        AdMob.OnRewardedVideoShown += CloseShopLockDialog;
        //Deny case
        AdMob.OnRewardedVideoNotShown += PlayDeny;
        AdMob.OnRewardedVideoNotShown += CloseRewardDialog;
        AdMob.OnRewardedVideoNotShown += CloseSimpleLockDialog;
        AdMob.OnRewardedVideoNotShown += CloseShopLockDialog;

        // Deactivates the object when AdMob exists with rewarded video off; the rest of Awake
        // still runs, so the audio source, lock items and currency are set up either way.
        CheckForVideoAds();
        InitAudioSource();
        InitLockItems();

        //Init reward amount text
        rewardAmountLabel.text = "+" + videoRewardAmount;

        //Load currency and update UI
        currency = PlayerPrefs.GetInt("shopcurrency", 0);
        UpdateCurrencyUI();
    }

    void Start()
    {
        if (OnRewardedVideoControllerLoad != null)
        {
            OnRewardedVideoControllerLoad();
        }

        // Hides the reward dialog at startup and detaches any time-based item or VideoReward
        // handler.
        CloseRewardDialog();
    }

    //If AdMob doesn't use rewarded video, deactivate this object.
    void CheckForVideoAds()
    {
        if (AdMob.Instance != null && AdMob.Instance.useRewardBasedVideo == false)
        {
            gameObject.SetActive(false);
        }
    }

    //Init all lock items.
    void InitLockItems()
    {
        // An empty list is reported and skipped rather than treated as valid.
        if(lockItems.Count == 0)
        {
            Debug.LogError("Lock items array is empty!");
            return;
        }

        foreach(LockItem item in lockItems)
        {
            item.InitLockItem();
        }
    }

    void InitAudioSource()
    {
        aSource = gameObject.AddComponent<AudioSource>();
        // A spatialBlend of 0 makes the source fully 2D, so success and deny sounds ignore the
        // object's position.
        aSource.spatialBlend = 0;
    }

    //Set current LockItem and UI price amount
    public void SetLockItem(LockItem item)
    {
        // Refuses a new item while the current one uses a global lock, which stays set until
        // ClearLockItem runs; CloseSimpleLockDialog skips global items.
        if (currentLockItem != null && currentLockItem.useGlobalLock)
        {
            Debug.LogError("2 GlobalLocks at the same time!");
            return;
        }

        currentLockItem = item;

        // A simple lock opens by watching a video, so its Unlock joins the shown event; a shop
        // lock only needs its price shown, e.g. price 500 gives the labels "500" and "-500".
        if(currentLockItem.typeLock == TypeOfLock.Simple)
            AdMob.OnRewardedVideoShown += currentLockItem.Unlock;
        else if(currentLockItem.typeLock == TypeOfLock.Shop)
        {
            currentLockItemPriceLabel.text = currentLockItem.price.ToString();
            buyPriceLabel.text = "-" + currentLockItem.price.ToString();
        }
    }

    //Reset lock item
    public void ClearLockItem()
    {
        if (currentLockItem != null)
        {
            // Removing a handler that was never added does nothing, so this is harmless for shop
            // items.
            AdMob.OnRewardedVideoShown -= currentLockItem.Unlock;
            currentLockItem = null;
        }
    }

    //Set current time based item
    public void SetTimeBasedItem(TimeBasedItem item)
    {
        currentTimeBasedItem = item;
        // ClearTimeBasedItem detaches this handler; it is called by SimpleLockDialogYes and by
        // CloseRewardDialog, which also runs on both AdMob results.
        AdMob.OnRewardedVideoShown += currentTimeBasedItem.OnVideoShown;
    }

    void ClearTimeBasedItem()
    {
        if (currentTimeBasedItem != null)
        {
            AdMob.OnRewardedVideoShown -= currentTimeBasedItem.OnVideoShown;
            currentTimeBasedItem = null;
        }
    }

    //Show new video
    public void ShowVideoBanner()
	{
		// Without an AdMob instance only a log line is written, so nothing here triggers the
		// attached handlers.
		if (AdMob.Instance) 
		{
			AdMob.Instance.ShowVideoBanner ();
		} 
		else 
		{
			Debug.Log ("Video Show");
		}
	}

    //Lock/Unlock objects
    public void UpdateLockUI(TypeOfLock typeLock, bool flag)
    {
        // A flag of true hides that type's lock UI and false shows it; other lock types are
        // ignored.
        switch(typeLock)
        {
            case TypeOfLock.Simple :
                simpleLockUI.SetActive(!flag);
            break;

            case TypeOfLock.Shop :
                shopLockUI.SetActive(!flag);
            break;

            default :
            break;
        }
    }

    //Close the lock button UI of the given type
    public void CloseLockUI(TypeOfLock typeLock)
    {
        switch (typeLock)
        {
            case TypeOfLock.Simple:
                simpleLockUI.SetActive(false);
                break;

            case TypeOfLock.Shop:
                shopLockUI.SetActive(false);
                break;
        }
    }

    //Common functions
    //Simple lock dialog
    public void ShowSimpleLockDialog()
    {
        simpleLockDialogUI.SetActive(true);
    }

    public void CloseSimpleLockDialog()
    {
        simpleLockDialogUI.SetActive(false);

        // Global lock items stay current when the dialog closes; others are cleared, which also
        // detaches their Unlock handler.
        if (currentLockItem != null && !currentLockItem.useGlobalLock)
            ClearLockItem();
    }

    public void SimpleLockDialogYes()
    {
        // Drops any time-based item first, so the video requested for the lock does not also fire
        // its OnVideoShown.
        ClearTimeBasedItem();
        ShowVideoBanner();
    }

    //Shop lock dialog
    public void ShowShopLockDialog()
    {
        shopLockDialogUI.SetActive(true);
    }

    public void CloseShopLockDialog()
    {
        shopLockDialogUI.SetActive(false);
    }

    public void ShopLockDialogYes()
    {
        // Needs SetLockItem to have set currentLockItem, otherwise this dereference throws; a
        // price equal to the currency counts as affordable.
        if(CanBuy(currentLockItem.price))
        {
            CloseShopLockDialog();
            currentLockItem.Buy();
            UpdateCurrencyUI();
            PlaySound(successSound);
        }
        else
        {
            PlaySound(denySound);
        }
    }

    //Reward dialog
    public void ShowRewardDialog()
    {
        rewardDialogUI.SetActive(true);
    }

    public void CloseRewardDialog()
    {
        ClearTimeBasedItem();
        AdMob.OnRewardedVideoShown -= VideoReward;
        rewardDialogUI.SetActive(false);
    }

    public void RewardDialogYes()
    {
        // Clears the lock item so a reward video does not also unlock it, then attaches
        // VideoReward before requesting the video.
        ClearLockItem();
        AdMob.OnRewardedVideoShown += VideoReward;
        ShowVideoBanner();
    }

    //Play sound functions
    public void PlaySound(AudioClip clip)
    {
        aSource.PlayOneShot(clip);
    }

    void PlayDeny()
    {
        PlaySound(denySound);
    }

    void PlaySuccess()
    {
        PlaySound(successSound);
    }

    public static string SecondsToTime(float seconds)
    {
        // The casts happen before % and /, dropping the fraction: 125.7 becomes 125, giving sec 5
        // and min 2, formatted "2:05"; minutes do not wrap, so 3725 gives "62:05".
        int sec = (int)seconds % 60;
        int min = (int)seconds / 60;
        return string.Format("{0:0}:{1:00}", min, sec);
    }

    #region Currency functions

    public void AddCurrency(int value)
    {
        // Saves after every change, so the "shopcurrency" value that Awake reads stays current.
        currency += value;
        SaveCurrency();
        UpdateCurrencyUI();
    }

    public bool CanBuy(int price)
    {
        if (currency >= price)
            return true;
        else
            return false;
    }

    public void UpdateCurrencyUI()
    {
        // Only redraws the label; saving is left to SaveCurrency.
        currencyLabel.text = currency.ToString();
    }

    //Save currency to PlayerPrefs class.
    public void SaveCurrency()
    {
        PlayerPrefs.SetInt("shopcurrency", currency);
    }

    #endregion

}
