/*
 * Drives the scene's rewards controller through watched videos, lock unlocking, coin purchases and
 * timed items, checking labels, dialog visibility and printed sounds or errors. Every test runs
 * one frame first so start-up has filled the labels. Printed captures what an action writes to the
 * console. Persistence is checked by clearing the engine and building a fresh GameScene.
 */
using UnityEngine;
using Xunit;

// Rewarded videos, locks, the shop and the currency, through the real
// RewardedVideoController and the AdMob stand-in.
public class RewardTests : GameSceneTest
{
    RewardedVideoController Rewards
    {
        get { return s.rewards; }
    }

    [Fact]
    public void RewardVideoAddsSavedCoinsOncePerWatch()
    {
        Engine.Frame();
        Assert.Equal("+300", Rewards.rewardAmountLabel.text);
        // Without a loaded video, RewardDialogYes is refused with a Deny sound, as the no-video
        // test shows.
        s.adMob.isVideoLoaded = true;
        // A lock is set here so the final check can confirm the reward dialog pays coins but never
        // unlocks it.
        Rewards.SetLockItem(s.simpleLock);
        Rewards.ShowRewardDialog();
        Assert.True(Rewards.rewardDialogUI.activeSelf);
        string printed = Printed(Rewards.RewardDialogYes);
        Assert.Equal(300, Rewards.currency);
        Assert.Equal("300", Rewards.currencyLabel.text);
        Assert.Contains("Sound: Success", printed);
        Assert.False(Rewards.rewardDialogUI.activeSelf);
        Assert.False(s.simpleLock.isUnlocked);

        // The reward is paid on every watch, so a second yes gives 300 + 300 = 600.
        Rewards.ShowRewardDialog();
        Rewards.RewardDialogYes();
        Assert.Equal(600, Rewards.currency);

        // Clearing and rebuilding stands for a restart: only saved state reaches the new scene.
        Engine.Clear();
        GameScene next = GameScene.Build();
        Assert.Equal(600, next.rewards.currency);
        Assert.Equal("600", next.rewards.currencyLabel.text);
    }

    [Fact]
    public void VideoForSimpleLockUnlocksItWithoutCoins()
    {
        Engine.Frame();
        s.adMob.isVideoLoaded = true;
        Rewards.SetLockItem(s.simpleLock);
        Rewards.ShowSimpleLockDialog();
        Assert.True(Rewards.simpleLockDialogUI.activeSelf);
        Rewards.SimpleLockDialogYes();
        Assert.True(s.simpleLock.isUnlocked);
        Assert.False(Rewards.simpleLockUI.activeSelf);
        Assert.False(Rewards.simpleLockDialogUI.activeSelf);
        // Unlocking the simple lock brings up the shop lock in its place.
        Assert.True(Rewards.shopLockUI.activeSelf);
        Assert.Equal(0, Rewards.currency);

        Engine.Clear();
        GameScene next = GameScene.Build();
        Assert.True(next.simpleLock.isUnlocked);
        Assert.False(next.rewards.simpleLockUI.activeSelf);
        // A restart keeps the simple lock open but leaves the shop lock locked.
        Assert.False(next.shopLock.isUnlocked);
    }

    [Fact]
    public void ShopLockIsBoughtOnlyWithEnoughCoins()
    {
        Engine.Frame();
        Rewards.SetLockItem(s.shopLock);
        Assert.Equal("500", Rewards.currentLockItemPriceLabel.text);
        Assert.Equal("-500", Rewards.buyPriceLabel.text);
        // 499 is one short of the 500 price, so the purchase is denied and nothing is deducted.
        Rewards.AddCurrency(499);
        Rewards.ShowShopLockDialog();
        Assert.Contains("Sound: Deny", Printed(Rewards.ShopLockDialogYes));
        Assert.False(s.shopLock.isUnlocked);
        Assert.True(Rewards.shopLockUI.activeSelf);
        Assert.Equal(499, Rewards.currency);

        // Exactly 500 is enough: 500 - 500 leaves 0.
        Rewards.AddCurrency(1);
        Assert.Contains("Sound: Success", Printed(Rewards.ShopLockDialogYes));
        Assert.True(s.shopLock.isUnlocked);
        Assert.False(Rewards.shopLockUI.activeSelf);
        Assert.False(Rewards.shopLockDialogUI.activeSelf);
        Assert.Equal(0, Rewards.currency);
        Assert.Equal("0", Rewards.currencyLabel.text);
        // The -1 default tells a missing key apart from a saved 0.
        Assert.Equal(0, PlayerPrefs.GetInt("shopcurrency", -1));
    }

    [Fact]
    public void TimeBasedItemGetsItsTimeAndCountsDown()
    {
        Engine.Frame();
        s.adMob.isVideoLoaded = true;
        TimeBasedItem item = s.timeItem;
        item.duration = 130f;
        Rewards.SetTimeBasedItem(item);
        Rewards.ShowRewardDialog();
        Rewards.RewardDialogYes();
        Assert.Equal(130f, item.timeLeft);
        // 130 - 2 = 128 seconds shows as 2:08.
        Engine.Frame(2f);
        Assert.Equal("2:08", item.timeLabel.text);
        // 125.7 seconds shows as 2:05, so the label drops fractions of a second rather than
        // rounding.
        Engine.Frame(2.3f);
        Assert.Equal("2:05", item.timeLabel.text);
        // Running past the end stops the countdown at zero rather than going negative.
        Engine.Frame(200f);
        Assert.Equal("0:00", item.timeLabel.text);
        Assert.Equal(0f, item.timeLeft);

        // A further yes without reopening the dialog doesn't restart the item's time.
        Rewards.RewardDialogYes();
        Assert.Equal(0f, item.timeLeft);
    }

    [Fact]
    public void NoVideoIsRefusedAndLeavesNothingBehind()
    {
        Engine.Frame();
        Rewards.ShowRewardDialog();
        Assert.Contains("Sound: Deny", Printed(Rewards.RewardDialogYes));
        Assert.False(Rewards.rewardDialogUI.activeSelf);

        Rewards.SetLockItem(s.simpleLock);
        Rewards.ShowSimpleLockDialog();
        Assert.Contains("Sound: Deny", Printed(Rewards.SimpleLockDialogYes));
        Assert.False(Rewards.simpleLockDialogUI.activeSelf);
        // A refused video also drops the current lock item.
        Assert.Null(Rewards.currentLockItem);

        s.adMob.isVideoLoaded = true;
        Rewards.ShowVideoBanner();
        Assert.Equal(0, Rewards.currency);
        Assert.False(s.simpleLock.isUnlocked);
    }

    [Fact]
    public void SecondGlobalLockAndEmptyLockListAreRefusedWithErrors()
    {
        Engine.Frame();
        // With a global lock set, a second lock is refused and the first stays current.
        s.simpleLock.useGlobalLock = true;
        Rewards.SetLockItem(s.simpleLock);
        Assert.Contains("Error: 2 GlobalLocks at the same time!", Printed(() => Rewards.SetLockItem(s.shopLock)));
        Assert.Equal(s.simpleLock, Rewards.currentLockItem);
        Assert.Equal("", Rewards.currentLockItemPriceLabel.text);
        Rewards.ClearLockItem();

        // The saved coins and reward amount are set before the copy is made, so its start-up reads
        // them.
        PlayerPrefs.SetInt("shopcurrency", 700);
        Rewards.videoRewardAmount = 50;
        Rewards.lockItems.Clear();
        RewardedVideoController copy = null;
        // The empty list is reported, but start-up still runs: the copy registers as Instance and
        // fills both labels.
        Assert.Contains("Error: Lock items array is empty!", Printed(() => copy = Object.Instantiate(Rewards)));
        Assert.Equal(copy, RewardedVideoController.Instance);
        Assert.Equal("+50", copy.rewardAmountLabel.text);
        Assert.Equal("700", copy.currencyLabel.text);
    }
}
