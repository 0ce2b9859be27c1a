/*
 * Opens the menu named StarUnlockCongratulations when the store reports that the item set in
 * itemID was unlocked with stars.
 */
using IAP;
using UnityEngine;

public class OpenMenuOnStarUnlock : MonoBehaviour
{
	public IAPItemID itemID;

	private void Start()
	{
		StoreManager.Instance.ItemUnlockedWithStars += HandleStoreManagerInstanceItemUnlockedWithStars;
	}

	private void HandleStoreManagerInstanceItemUnlockedWithStars(IAPItemID obj)
	{
		if (obj == itemID)
		{
			MenuManager.Instance.OpenMenu("StarUnlockCongratulations");
		}
	}
}
