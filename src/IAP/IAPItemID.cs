/*
 * Lists the store's in-app items. StoreManager passes every name to the platform store at start
 * and saves purchase history under the name, so renaming a member changes its key, and history
 * saved under the old name is no longer found.
 */
namespace IAP
{
    /// <summary>
    /// Store product keys: each name is the key the store knows the item by.
    /// (IAPItemID)(-1) stands for no item.
    /// </summary>
    public enum IAPItemID
    {
        iap_deluxe,
        iap_no_ads,
        iap_more_time,
        iap_unlimited_chances,
        iap_skip_level,
        iap_level_singular,
        iap_level_all,
        iap_level_Fun,
        iap_level_Kids,
        iap_level_Baby,
        iap_continue_level_pack_25,

        /// <summary>
        /// Currency packs: GrantPurchase adds their amount from IAPStoreData.iapCurrencyPacks,
        /// times the pack size, to the saved currency.
        /// </summary>
        iap_currency_pack_3k,
        iap_currency_pack_10k,
        iap_currency_pack_25k,
        iap_currency_pack_55k,
        iap_currency_pack_100k,
        iap_currency_pack_300k,

        iap_unlock_all_cars,
        iap_unlock_car_500,
        iap_unlock_car_800,
        iap_unlock_car_2800,
        iap_unlock_car_4000,
        iap_unlock_car_5200,
        iap_unlock_car_8700,
        iap_unlock_car_15000,
        iap_unlock_car_25000,
        iap_unlock_car_30000,
        iap_unlock_car_25000_2,
        iap_unlock_car_33000,
        iap_unlock_car_46000,
        iap_unlock_car_57000,
        iap_unlock_car_75000,
        iap_unlock_car_73000,
        iap_unlock_car_80000,
    }
}
