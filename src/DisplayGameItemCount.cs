/*
 * Keeps a count display in step with how many of one game item the store holds. It reads the count
 * on Start and reads it again whenever a purchase or use event names this item. Events for other
 * items are ignored.
 */
using IAP;
using UnityEngine;

public class DisplayGameItemCount : MonoBehaviour
{
    public GameItemID itemID;
    public DisplayItemCount itemCountDisplay;

    private void Start()
    {
        StoreManager.Instance.GameItemPurchased += HandleGameItemChange;
        StoreManager.Instance.GameItemUsed += HandleGameItemChange;
        SetItemCount();
    }

    private void OnDestroy()
    {
        // The store may already be destroyed by the time this object is.
        if (StoreManager.Instance != null)
        {
            StoreManager.Instance.GameItemPurchased -= HandleGameItemChange;
            StoreManager.Instance.GameItemUsed -= HandleGameItemChange;
        }
    }

    private void HandleGameItemChange(GameItemID changedItemId)
    {
        if (changedItemId == itemID)
        {
            SetItemCount();
        }
    }

    private void SetItemCount()
    {
        itemCountDisplay.Count = StoreManager.Instance.GetGameItemCount(itemID);
    }
}
