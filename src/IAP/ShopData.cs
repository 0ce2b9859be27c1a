/*
 * Holds the player's shop state: a currency balance that starts at 100000, per-item quantities,
 * and per-item purchase counts keyed by string. An item missing from either dictionary reads as
 * zero, and a purchase history entry is created on its first increment.
 */
using System.Collections.Generic;

namespace IAP
{
    public class ShopData
    {
        public class ItemPurchaseHistory
        {
            public int PurchaseCount { get; set; }

            /// <summary>
            /// Returned for any unknown item, so incrementing its PurchaseCount would change the
            /// count seen for every unknown item.
            /// </summary>
            public static readonly ItemPurchaseHistory emptyHistory = new ItemPurchaseHistory();
        }


        public int CurrencyCount { get; set; }

        public Dictionary<GameItemID, int> ItemCount { get; set; }
        public Dictionary<string, ItemPurchaseHistory> ItemsPurchaseHistory { get; set; }

        public ShopData()
        {
            CurrencyCount = 100000;
            ItemCount = new Dictionary<GameItemID, int>();
            ItemsPurchaseHistory = new Dictionary<string, ItemPurchaseHistory>();
        }

        public void AddItems(GameItemID itemID, int toAdd)
        {
            // A missing item counts as 0, so adding 5 to an item never seen before stores 5.
            ItemCount[itemID] = GetItemCount(itemID) + toAdd;
        }

        /// <summary>
        /// Removes items only when enough are held: with 3 held, consuming 5 returns false and
        /// leaves 3, while consuming 3 leaves 0.
        /// </summary>
        public bool ConsumeItems(GameItemID itemID, int toConsume)
        {
            int count = GetItemCount(itemID);
            if (count >= toConsume)
            {
                ItemCount[itemID] = count - toConsume;
                return true;
            }

            return false;
        }

        public int GetItemCount(GameItemID itemID)
        {
            ItemCount.TryGetValue(itemID, out int count);
            return count;
        }

        public void IncreaseItemPurchaseCountHistory(string itemID)
        {
            if (!ItemsPurchaseHistory.TryGetValue(itemID, out ItemPurchaseHistory history))
            {
                history = new ItemPurchaseHistory();
                ItemsPurchaseHistory[itemID] = history;
            }

            history.PurchaseCount++;
        }

        public ItemPurchaseHistory GetItemPurchaseHistory(string itemID)
        {
            if (ItemsPurchaseHistory.TryGetValue(itemID, out ItemPurchaseHistory history))
            {
                return history;
            }

            return ItemPurchaseHistory.emptyHistory;
        }
    }
}
