using System;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using UnityEngine;

namespace IAP
{
    /// <summary>
    /// Keeps the player's currency, consumable game items and in-app items over ShopData, saved
    /// through StoreDataManager. Real-money purchases go to the platform store through
    /// PluginManager; currency purchases pay with the saved currency. Lazily created on first
    /// access.
    /// </summary>
    public class StoreManager
    {
        private const string videoCurrencyRewardParam = "VIDEO_AD_CURRENCY_COUNT";
        private const int videoCurrencyRewardDefault = 100;

        private static StoreManager instance;
        public static StoreManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StoreManager();
                    instance.Init();
                }

                return instance;
            }
        }

        private ShopData data;
        private bool isInitialized;
        private int starCountAtLevelStart;

        public event Action StoreInitialized;
        public event Action<string> InAppPurchuaseSuccess;
        public event Action<string> InAppPurchuaseFail;
        public event Action CurrencyEarningSuccess;
        public event Action CurrencyEarningFail;
        public event Action<int> CurrencyCountChanged;
        public event Action<GameItemID> GameItemPurchased;
        public event Action<GameItemID> GameItemUsed;
        public event Action<IAPItemID> ItemUnlockedWithStars;

        /// <summary>
        /// True once the platform store has been given the item keys.
        /// </summary>
        public bool IsInitialized { get { return isInitialized; } }

        public int CurrencyCount { get { return data.CurrencyCount; } }

        private StoreManager()
        {
            data = StoreDataManager.LoadStoreData();
        }

        private void Init()
        {
            GameManager.InstanceInit += HandleGameManagerInstanceInit;

            PluginManager.InitInapps(Enum.GetNames(typeof(IAPItemID)));
            isInitialized = true;

            if (StoreInitialized != null)
            {
                StoreInitialized();
            }
        }

        #region Currency

        public void SetCurrencyCount(int count)
        {
            data.CurrencyCount = count;
            Save();
            OnCurrencyCountChanged();
        }

        /// <summary>
        /// -1 for an item that can't be bought with currency.
        /// </summary>
        public int GetItemCurrencyCost(IAPItemID itemID)
        {
            int cost;
            if (IAPStoreData.iapCurrencyCost.TryGetValue(itemID, out cost))
            {
                return cost;
            }

            return -1;
        }

        public bool CanPurchaseWithCurrency(IAPItemID itemID)
        {
            return IAPStoreData.iapCurrencyCost.ContainsKey(itemID);
        }

        public bool CanAffordCurrencyPurchase(IAPItemID itemID)
        {
            return CanPurchaseWithCurrency(itemID) && data.CurrencyCount >= GetItemCurrencyCost(itemID);
        }

        /// <summary>
        /// Pays the item's cost from the currency and records the item as owned. An item already
        /// owned is not paid again.
        /// </summary>
        public void TryCurrencyPurchase(IAPItemID itemID)
        {
            string key = itemID.ToString();
            if (!IsConsumable(itemID) && ItemOrDependenciesPurchaseCheck(itemID))
            {
                OnInAppPurchuaseSuccess(key);
                return;
            }

            if (!CanAffordCurrencyPurchase(itemID))
            {
                OnInAppPurchuaseFail(key);
                return;
            }

            data.CurrencyCount -= GetItemCurrencyCost(itemID);
            data.IncreaseItemPurchaseCountHistory(key);
            Save();
            OnCurrencyCountChanged();
            OnInAppPurchuaseSuccess(key);
        }

        /// <summary>
        /// The smallest currency pack whose amount covers the item's cost, else the largest pack;
        /// (IAPItemID)(-1) for an item with no currency cost.
        /// </summary>
        public IAPItemID GetLowestCurrencyPackAllowingToBuyItem(IAPItemID itemID)
        {
            IAPItemID pack = (IAPItemID)(-1);
            int cost = GetItemCurrencyCost(itemID);
            if (cost < 0)
            {
                return pack;
            }

            IAPItemID largest = (IAPItemID)(-1);
            int packAmount = int.MaxValue;
            int largestAmount = -1;
            foreach (KeyValuePair<IAPItemID, int> entry in IAPStoreData.iapCurrencyPacks)
            {
                if (entry.Value >= cost && entry.Value < packAmount)
                {
                    pack = entry.Key;
                    packAmount = entry.Value;
                }
                if (entry.Value > largestAmount)
                {
                    largest = entry.Key;
                    largestAmount = entry.Value;
                }
            }

            return packAmount == int.MaxValue ? largest : pack;
        }

        /// <summary>
        /// Offers a rewarded video; a watched video adds currency, any other outcome reports
        /// CurrencyEarningFail.
        /// </summary>
        public void TryEarnCurrency()
        {
            ASCSDKInterface.Instance.Init();
            ASCSDKInterface.Instance.OnVideoCallBack = HandleEarnCurrencyVideo;
            ASCSDKInterface.Instance.ShowVideo();
        }

        private void HandleEarnCurrencyVideo(CallBackStatus status)
        {
            ASCSDKInterface.Instance.OnVideoCallBack = null;
            if (status == CallBackStatus.SUCCEED)
            {
                SetCurrencyCount(data.CurrencyCount + PluginManagerUtil.GetRemoteParameterInt(videoCurrencyRewardParam, videoCurrencyRewardDefault));
                if (CurrencyEarningSuccess != null)
                {
                    CurrencyEarningSuccess();
                }
            }
            else if (CurrencyEarningFail != null)
            {
                CurrencyEarningFail();
            }
        }

        /// <summary>
        /// No offer wall service is available, so nothing is earned.
        /// </summary>
        public void OpenOfferWall(string variant)
        {
            Debug.Log("Offer wall " + variant + " is not available");
            if (CurrencyEarningFail != null)
            {
                CurrencyEarningFail();
            }
        }

        #endregion

        #region Game items

        public int GetGameItemCount(GameItemID itemID)
        {
            return data.GetItemCount(itemID);
        }

        public void AddGameItems(GameItemID itemID, int count)
        {
            data.AddItems(itemID, count);
            Save();
            if (GameItemPurchased != null)
            {
                GameItemPurchased(itemID);
            }
        }

        /// <summary>
        /// Uses one item; nothing happens when none is left.
        /// </summary>
        public void UseGameItem(GameItemID itemID)
        {
            if (data.ConsumeItems(itemID, 1))
            {
                Save();
                if (GameItemUsed != null)
                {
                    GameItemUsed(itemID);
                }
            }
        }

        /// <summary>
        /// Uses one bought consumable in-app item, such as a level skip.
        /// </summary>
        public void UseConsumableItem(IAPItemID itemID)
        {
            ShopData.ItemPurchaseHistory history = data.GetItemPurchaseHistory(itemID.ToString());
            if (history.PurchaseCount > 0)
            {
                history.PurchaseCount--;
                Save();
            }
        }

        #endregion

        #region In-app items

        public bool InappDefined(string itemID)
        {
            return Enum.IsDefined(typeof(IAPItemID), itemID);
        }

        public string GetItemDisplayName(IAPItemID itemID)
        {
            string name = itemID.ToString();
            if (name.StartsWith("iap_"))
            {
                name = name.Substring(4);
            }

            return name.Replace('_', ' ');
        }

        public bool ItemOrDependenciesPurchaseCheck(IAPItemID itemID)
        {
            return ItemOrDependenciesPurchaseCheck(itemID, false);
        }

        /// <summary>
        /// True when the item, or an item it depends on, is owned. An xmlControlled item is also
        /// open when the platform's remote in-app lock leaves it unlocked.
        /// </summary>
        public bool ItemOrDependenciesPurchaseCheck(IAPItemID itemID, bool xmlControlled)
        {
            if (IsOwned(itemID))
            {
                return true;
            }

            IAPItemID[] dependencies;
            if (IAPStoreData.iapUnlockDependencies.TryGetValue(itemID, out dependencies))
            {
                foreach (IAPItemID dependency in dependencies)
                {
                    if (dependency != itemID && ItemOrDependenciesPurchaseCheck(dependency, false))
                    {
                        return true;
                    }
                }
            }

            return xmlControlled && !PluginManager.IsInappLock(itemID.ToString());
        }

        /// <summary>
        /// A key that is not an IAPItemID name is owned only when the platform store says so.
        /// </summary>
        public bool ItemOrDependenciesPurchaseCheck(string itemID)
        {
            IAPItemID id;
            if (InappDefined(itemID) && Enum.TryParse(itemID, out id))
            {
                return ItemOrDependenciesPurchaseCheck(id);
            }

            return data.GetItemPurchaseHistory(itemID).PurchaseCount > 0 || PluginManager.IsInappBought(itemID);
        }

        /// <summary>
        /// True when owning purchasedItemID also unlocks itemID.
        /// </summary>
        public bool ItemDependencyCheck(IAPItemID itemID, IAPItemID purchasedItemID)
        {
            IAPItemID[] dependencies;
            if (IAPStoreData.iapUnlockDependencies.TryGetValue(itemID, out dependencies))
            {
                foreach (IAPItemID dependency in dependencies)
                {
                    if (dependency == purchasedItemID || (dependency != itemID && ItemDependencyCheck(dependency, purchasedItemID)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Buys the item for real money through the platform store. The purchase succeeds only
        /// when the store reports the item paid.
        /// </summary>
        public void TryPurchuase(IAPItemID itemID)
        {
            TryPurchuase(itemID, false);
        }

        public void TryPurchuase(IAPItemID itemID, bool informIfAlreadyPurchuased)
        {
            string key = itemID.ToString();
            if (!Enum.IsDefined(typeof(IAPItemID), itemID))
            {
                OnInAppPurchuaseFail(key);
                return;
            }

            bool consumable = IsConsumable(itemID);
            if (!consumable && ItemOrDependenciesPurchaseCheck(itemID))
            {
                if (informIfAlreadyPurchuased)
                {
                    ShowPopup(PopupContent.contentPurchuaseAlreadyDone, GetItemDisplayName(itemID));
                }
                OnInAppPurchuaseSuccess(key);
                return;
            }

            PluginManager.BuyInapp(key, consumable);
            if (PluginManager.IsInappBought(key))
            {
                GrantPurchase(itemID);
                ShowPopup(PopupContent.contentPurchuaseSuccess, string.Empty);
                OnInAppPurchuaseSuccess(key);
            }
            else
            {
                ShowPopup(PopupContent.contentPurchuaseFail, string.Empty);
                OnInAppPurchuaseFail(key);
            }
        }

        /// <summary>
        /// Records the item as owned without a purchase, for a vehicle whose levels were already
        /// opened in the saved scores.
        /// </summary>
        public void ForceUnlockFakeIAP(IAPItemID itemID)
        {
            if (IsOwned(itemID))
            {
                return;
            }

            data.IncreaseItemPurchaseCountHistory(itemID.ToString());
            Save();
            OnInAppPurchuaseSuccess(itemID.ToString());
        }

        private bool IsConsumable(IAPItemID itemID)
        {
            return IAPStoreData.consumablePackSize.ContainsKey(itemID);
        }

        /// <summary>
        /// A consumable is owned while one bought is left unused; another item once bought with
        /// currency or, on the platform store, for real money.
        /// </summary>
        private bool IsOwned(IAPItemID itemID)
        {
            string key = itemID.ToString();
            if (data.GetItemPurchaseHistory(key).PurchaseCount > 0)
            {
                return true;
            }

            return !IsConsumable(itemID) && PluginManager.IsInappBought(key);
        }

        private void GrantPurchase(IAPItemID itemID)
        {
            string key = itemID.ToString();

            int currency;
            IAPGameItemPackData[] itemPacks;
            if (IAPStoreData.iapCurrencyPacks.TryGetValue(itemID, out currency))
            {
                data.CurrencyCount += currency * IAPStoreData.consumablePackSize[itemID];
                Save();
                OnCurrencyCountChanged();
            }
            else if (IAPStoreData.iapGameItemPacks.TryGetValue(itemID, out itemPacks))
            {
                foreach (IAPGameItemPackData pack in itemPacks)
                {
                    AddGameItems(pack.itemID, pack.count * IAPStoreData.consumablePackSize[itemID]);
                }
            }
            else
            {
                int count;
                if (!IAPStoreData.consumablePackSize.TryGetValue(itemID, out count))
                {
                    count = 1;
                }
                for (int i = 0; i < count; i++)
                {
                    data.IncreaseItemPurchaseCountHistory(key);
                }
                Save();
            }
        }

        #endregion

        #region Stars

        /// <summary>
        /// -1 when the item can't be unlocked with stars.
        /// </summary>
        public int GetRequiredStarCount(IAPItemID itemID)
        {
            int stars;
            if (IAPStoreData.starRequirements.TryGetValue(itemID, out stars))
            {
                return stars;
            }

            return -1;
        }

        /// <summary>
        /// The stars earned over every mode and difficulty.
        /// </summary>
        public int GetCurencyStarCount()
        {
            int stars = 0;
            foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
            {
                foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
                {
                    foreach (LevelScoreData score in LevelScoreDataManager.Instance.LoadModeScores(mode, difficulty, VehicleType.Car0))
                    {
                        stars += score.StarCount;
                    }
                }
            }

            return stars;
        }

        private void HandleGameManagerInstanceInit()
        {
            if (IAPStoreData.starRequirements.Count == 0)
            {
                return;
            }

            starCountAtLevelStart = GetCurencyStarCount();
            GameManager.Instance.GameFinished += HandleGameFinished;
        }

        /// <summary>
        /// Reports each item whose star requirement the finished level reached.
        /// </summary>
        private void HandleGameFinished()
        {
            int stars = GetCurencyStarCount();
            foreach (KeyValuePair<IAPItemID, int> requirement in IAPStoreData.starRequirements)
            {
                if (requirement.Value > starCountAtLevelStart && requirement.Value <= stars && !ItemOrDependenciesPurchaseCheck(requirement.Key))
                {
                    if (ItemUnlockedWithStars != null)
                    {
                        ItemUnlockedWithStars(requirement.Key);
                    }
                }
            }
            starCountAtLevelStart = stars;
        }

        #endregion

        private void Save()
        {
            StoreDataManager.SaveStoreData(data);
        }

        private void ShowPopup(PopupContent content, string param)
        {
            PluginManager.ShowPopup(content.title, content.GetPopupMessage(param), content.buttons);
        }

        private void OnCurrencyCountChanged()
        {
            if (CurrencyCountChanged != null)
            {
                CurrencyCountChanged(data.CurrencyCount);
            }
        }

        private void OnInAppPurchuaseSuccess(string itemID)
        {
            if (InAppPurchuaseSuccess != null)
            {
                InAppPurchuaseSuccess(itemID);
            }
        }

        private void OnInAppPurchuaseFail(string itemID)
        {
            if (InAppPurchuaseFail != null)
            {
                InAppPurchuaseFail(itemID);
            }
        }
    }
}
