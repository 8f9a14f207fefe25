using UnityEngine;

public class LockItem : MonoBehaviour
{
	public TypeOfLock typeLock;
	public bool useGlobalLock;
	public int price;

	public bool isUnlocked;

	string PrefsKey {
		get { return "lockitem_" + name; }
	}

	//Load the unlocked state and show it on the lock UI.
	public void InitLockItem() {
		isUnlocked = PlayerPrefs.GetInt(PrefsKey, 0) == 1;
		RewardedVideoController.Instance.UpdateLockUI(typeLock, isUnlocked);
	}

	public void Unlock() {
		isUnlocked = true;
		PlayerPrefs.SetInt(PrefsKey, 1);
		RewardedVideoController.Instance.CloseLockUI(typeLock);
	}

	//Pay the price from the currency, then unlock.
	public void Buy() {
		RewardedVideoController.Instance.currency -= price;
		RewardedVideoController.Instance.SaveCurrency();
		Unlock();
	}
}
