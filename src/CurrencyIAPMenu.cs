/*
 * Purchase menu for an IAP item, found once with FindObjectOfType and then cached. Setting ItemID
 * pushes the id into the condition and cost components and sets the title to "Buy" plus the item's
 * display name. OpenMenu sets the id first, then asks MenuManager to open the menu by its
 * GameObject name.
 */
using IAP;
using UnityEngine;
public class CurrencyIAPMenu : MonoBehaviour {

    public IAPCondition iapCondition;
    public CurrencyIAPCondition currencyIAPCondition;
    public DisplayIAPCurrencyCost iapCurrencyCost;
    public Label iapName;

    private IAP.IAPItemID itemID;

    private static CurrencyIAPMenu instance;

    public IAPItemID ItemID { get { return itemID; } set {
            this.iapCondition.itemID = value;
            this.currencyIAPCondition.itemID = value;
            this.iapCurrencyCost.ItemID = value;
            this.itemID = value;

            this.iapName.Text = "Buy\n" + StoreManager.Instance.GetItemDisplayName(itemID);
        }
    }

    public static CurrencyIAPMenu Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(CurrencyIAPMenu)) as CurrencyIAPMenu;
            }
            return instance;
        }
    }

    public void OpenMenu(IAPItemID itemID) {
        this.ItemID = itemID;
        MenuManager.Instance.OpenMenu(this.name, true);
    }
}
