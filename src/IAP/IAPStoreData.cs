/*
 * Fixed catalogue data for in-app purchases: popup texts shown around purchases, plus static
 * lookup tables keyed by IAPItemID, GameItemID, VehicleType or an item name string. A vehicle's
 * price is found by mapping its VehicleType through vehiclesToIAPsMap to a car unlock item and
 * then reading iapCurrencyCost, e.g. Car3 → iap_unlock_car_2800 → 2800. Consumable purchases are
 * described by separate tables that share keys: pack size, granted game items and granted currency
 * amounts. Every table is built once by a static initializer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IAP
{
    /// <summary>
    /// Text for one popup: a title, a message that may hold a {0} placeholder, and the button
    /// labels. Each static instance below is a single shared object, so changing a field on one
    /// changes it for every reader.
    /// </summary>
    [Serializable]
    public class PopupContent
    {
        public string title;
        public string message;   // for formatting
        public string[] buttons;

        public PopupContent(string title, string message, string[] buttons)
        {
            this.title = title;
            this.message = message;
            this.buttons = buttons;
        }

        /// <summary>
        /// Keeps title and message empty and leaves buttons null (the default for string[]), so
        /// code that reads buttons from this form must handle null.
        /// </summary>
        public PopupContent() : this(string.Empty, string.Empty, default)
        {
        }

        /// <summary>
        /// Substitutes param for {0} through string.Format; a message without a placeholder comes
        /// back unchanged. For example, contentPurchuaseAlreadyDone with "Car3" gives "You have
        /// already purchased Car3. Thank you!". A new message must use braces only as placeholders,
        /// because string.Format throws FormatException on a stray brace.
        /// </summary>
        public string GetPopupMessage(string param)
        {
            return string.Format(message, param);
        }

        /// <summary>
        /// Of the purchase texts, only contentPurchuaseAlreadyDone has a {0}, which GetPopupMessage
        /// fills.
        /// </summary>
        public static PopupContent contentPurchuaseQuery = new PopupContent("Content Purchase", "Not yet unlocked. Would you like to unlock it now?", new string[] { "Yes", "No" });
        public static PopupContent contentPurchuaseFail = new PopupContent("Purchase Failed", "Purchase failed. Please try again.", new string[] { "OK" });
        public static PopupContent contentPurchuaseSuccess = new PopupContent("Purchase Successful", "Purchase was successful. Thank you!", new string[] { "OK" });
        public static PopupContent contentPurchuaseAlreadyDone = new PopupContent("Purchase Already Done", "You have already purchased {0}. Thank you!", new string[] { "OK" });

        public static PopupContent restoreFail = new PopupContent("Restore Failed", "Restore failed. Please try again.", new string[] { "OK" });
        public static PopupContent restoreSuccess = new PopupContent("Restore Successful", "Restore was successful.", new string[] { "OK" });

        public static PopupContent storeNotReady = new PopupContent("Store not ready", "In app store is not yet ready. Please try again in a minute or check internet connection.", new string[] { "OK" });
    }

    public static class IAPStoreData
    {
        /// <summary>
        /// Empty, so every lookup misses: TryGetValue returns false and the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<IAPItemID, int> starRequirements = new Dictionary<IAPItemID, int>()
        {
        };

        /// <summary>
        /// Currency price of each single-car unlock item; each value equals the number in the
        /// item's name, e.g. iap_unlock_car_4000 costs 4000, and iap_unlock_car_25000_2 is a
        /// separate item at the same 25000. These 16 items are the targets of vehiclesToIAPsMap and
        /// the single-car keys of iapUnlockDependencies.
        /// </summary>
        public static readonly Dictionary<IAPItemID, int> iapCurrencyCost = new Dictionary<IAPItemID, int>()
        {
            { IAPItemID.iap_unlock_car_500, 500},
            { IAPItemID.iap_unlock_car_800, 800},
            { IAPItemID.iap_unlock_car_2800, 2800},
            { IAPItemID.iap_unlock_car_4000, 4000},
            { IAPItemID.iap_unlock_car_5200, 5200},
            { IAPItemID.iap_unlock_car_8700, 8700},
            { IAPItemID.iap_unlock_car_15000, 15000},
            { IAPItemID.iap_unlock_car_25000, 25000},
            { IAPItemID.iap_unlock_car_30000, 30000},
            { IAPItemID.iap_unlock_car_25000_2, 25000},
            { IAPItemID.iap_unlock_car_33000, 33000},
            { IAPItemID.iap_unlock_car_46000, 46000},
            { IAPItemID.iap_unlock_car_57000, 57000},
            { IAPItemID.iap_unlock_car_75000, 75000},
            { IAPItemID.iap_unlock_car_73000, 73000},
            { IAPItemID.iap_unlock_car_80000, 80000},
        };

        /// <summary>
        /// One continue_level item costs 1.
        /// </summary>
        public static readonly Dictionary<GameItemID, int> gameItemCurrencyCost = new Dictionary<GameItemID, int>()
        {
            { GameItemID.continue_level, 1},
        };




        /// <summary>
        /// Units yielded by one purchase of each consumable; every entry is 1. The 25
        /// continue_level items of iap_continue_level_pack_25 are listed in iapGameItemPacks, and
        /// the currency pack amounts are listed in iapCurrencyPacks.
        /// </summary>
        public static readonly Dictionary<IAPItemID, int> consumablePackSize = new Dictionary<IAPItemID, int>()
        {
            // single
            {IAPItemID.iap_level_singular, 1},
            {IAPItemID.iap_skip_level, 1},
            {IAPItemID.iap_continue_level_pack_25, 1},  // is "consumed" immediately

            // currency
            {IAPItemID.iap_currency_pack_3k, 1},
            {IAPItemID.iap_currency_pack_10k, 1},
            {IAPItemID.iap_currency_pack_25k, 1},
            {IAPItemID.iap_currency_pack_55k, 1},
            {IAPItemID.iap_currency_pack_100k, 1},
            {IAPItemID.iap_currency_pack_300k, 1},
        };

        /// <summary>
        /// Game items granted per purchase, held as an array so one purchase can grant several
        /// kinds; iap_continue_level_pack_25 has one entry of 25 continue_level.
        /// </summary>
        public static readonly Dictionary<IAPItemID, IAPGameItemPackData[]> iapGameItemPacks = new Dictionary<IAPItemID, IAPGameItemPackData[]>()
        {
            { IAPItemID.iap_continue_level_pack_25,
                new IAPGameItemPackData[]{ new IAPGameItemPackData(){ itemID = GameItemID.continue_level, count = 25} } },
        };


        /// <summary>
        /// Currency granted per pack, e.g. iap_currency_pack_55k → 55000; these six keys match the
        /// currency keys in consumablePackSize.
        /// </summary>
        public static readonly Dictionary<IAPItemID, int> iapCurrencyPacks = new Dictionary<IAPItemID, int>()
        {
            { IAPItemID.iap_currency_pack_3k, 3000},
            { IAPItemID.iap_currency_pack_10k, 10000},
            { IAPItemID.iap_currency_pack_25k, 25000},
            { IAPItemID.iap_currency_pack_55k, 55000},
            { IAPItemID.iap_currency_pack_100k, 100000},
            { IAPItemID.iap_currency_pack_300k, 300000},
        };

        /// <summary>
        /// Keyed by the enum name as a string, because IAPItemID.iap_no_ads.ToString() gives
        /// "iap_no_ads"; lookups must therefore pass the name, not the enum value. None of these
        /// messages has a placeholder.
        /// </summary>
        public static readonly Dictionary<string, PopupContent> popupQuestions = new Dictionary<string, PopupContent>
        {
            {IAPItemID.iap_no_ads.ToString(),
                new PopupContent("Remove Ads", "Would you like to Remove Ads?", new string[] { "Yes", "No" }) },
            {IAPItemID.iap_level_Fun.ToString(),
                new PopupContent("Would you like to unlock Fun Mode?", "In Fun Mode you get More Time, a FREE Second Chance if you crash & No Ads for FREE.", new string[] { "Yes", "No" }) },
            {IAPItemID.iap_level_Kids.ToString(),
                new PopupContent("Would you like to unlock Easy Mode?", "In Easy Mode you get More Time to win 3 Stars, the Cars are smaller, get a FREE Second Chance if you crash & No Ads for FREE. It's the Perfect distraction for the Kids.", new string[] { "Yes", "No" }) },
            {IAPItemID.iap_level_Baby.ToString(),
                new PopupContent("Would you like to unlock Invincible Mode?", "In Invincible Mode you never fail the Missions if you crash & you'll get Unlimited Time Rewinds. Also removes Ads for FREE. It's the Perfect distraction for your Toddler.", new string[] { "Yes", "No" }) },
            {IAPItemID.iap_deluxe.ToString(),
                new PopupContent("Would you like to unlock the Deluxe Pack?", "The Deluxe Pack unlocks ALL Game Modes, ALL Levels & ALL Features. This offers by far the Best Value.", new string[] { "Yes", "No" }) },
        };

        /// <summary>
        /// iap_deluxe appears in every list, and iap_unlock_all_cars is added for each single-car
        /// item. iap_deluxe has no entry of its own, so following the lists from any key stops
        /// within two steps, e.g. iap_unlock_car_800 → iap_unlock_all_cars → iap_deluxe.
        /// </summary>
        public static readonly Dictionary<IAPItemID, IAPItemID[]> iapUnlockDependencies = new Dictionary<IAPItemID, IAPItemID[]>()
        {
            { IAPItemID.iap_level_all, new IAPItemID[]{ IAPItemID.iap_deluxe } },
            { IAPItemID.iap_level_Baby, new IAPItemID[]{ IAPItemID.iap_deluxe } },
            { IAPItemID.iap_level_Fun, new IAPItemID[]{ IAPItemID.iap_deluxe } },
            { IAPItemID.iap_level_Kids, new IAPItemID[]{ IAPItemID.iap_deluxe } },
            { IAPItemID.iap_no_ads, new IAPItemID[]{ IAPItemID.iap_deluxe } },
            { IAPItemID.iap_unlimited_chances, new IAPItemID[]{ IAPItemID.iap_deluxe } },

            { IAPItemID.iap_unlock_car_500,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_800,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_2800,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_4000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_5200,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_8700,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_15000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_25000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_30000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_25000_2,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_33000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_46000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_57000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_75000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_73000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },
            { IAPItemID.iap_unlock_car_80000,  new IAPItemID[]{ IAPItemID.iap_deluxe, IAPItemID.iap_unlock_all_cars } },

            { IAPItemID.iap_unlock_all_cars, new IAPItemID[]{ IAPItemID.iap_deluxe } },
        };

        /// <summary>
        /// Maps each vehicle to the one unlock item that sells it. Chained with iapCurrencyCost
        /// this gives a price, e.g. Car7 → iap_unlock_car_15000 → 15000; a VehicleType absent here
        /// has no price in either table.
        /// </summary>
        public static readonly Dictionary<VehicleType, IAPItemID> vehiclesToIAPsMap = new Dictionary<VehicleType, IAPItemID>() {
            { VehicleType.Car1, IAPItemID.iap_unlock_car_500},
            { VehicleType.Car2, IAPItemID.iap_unlock_car_800},
            { VehicleType.Car3, IAPItemID.iap_unlock_car_2800},
            { VehicleType.Car4, IAPItemID.iap_unlock_car_4000},
            { VehicleType.Car5, IAPItemID.iap_unlock_car_5200},
            { VehicleType.Car6, IAPItemID.iap_unlock_car_8700},
            { VehicleType.Car7, IAPItemID.iap_unlock_car_15000},
            { VehicleType.Car8, IAPItemID.iap_unlock_car_25000},
            { VehicleType.Car9, IAPItemID.iap_unlock_car_30000},
            { VehicleType.ChevroletSilverado, IAPItemID.iap_unlock_car_25000_2},
            { VehicleType.SORcn12Bus, IAPItemID.iap_unlock_car_33000},
            { VehicleType.ScaniaTruck, IAPItemID.iap_unlock_car_46000},
            { VehicleType.FlatbedTwoTruck, IAPItemID.iap_unlock_car_57000},
            { VehicleType.KenworthW900, IAPItemID.iap_unlock_car_75000},
            { VehicleType.Car15, IAPItemID.iap_unlock_car_73000},
            { VehicleType.Car16, IAPItemID.iap_unlock_car_80000},  };
    }
}
