/*
 * Button condition that passes when the store item or its dependencies are purchased, or when the
 * star currency reaches the required count. On failure it opens the named popup menu.
 */
using UnityEngine;

namespace ParkingGame.Gameplay
{
    public class StarOrIAPCondition : ButtonCondition
    {
        public IAP.IAPItemID itemID;
        private int requiredStars;
        public string menuPopupName;
        
        protected void Start()
        {
            // Read once at Start; a check made before Start sees 0 required stars.
            requiredStars = IAP.StoreManager.Instance.GetRequiredStarCount(itemID);
        }

        public override bool IsFullfiled()
        {
            // A negative requirement disables the star path: required 10 with 12 stars passes,
            // while required -1 passes only through a purchase.
            if (IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID) || (requiredStars >= 0 && IAP.StoreManager.Instance.GetCurencyStarCount() >= requiredStars)  )
            {
                return true;
            }
            else
            {
                // A side effect of every failed check is that the popup is opened again.
                MenuManager.Instance.OpenMenu(menuPopupName, true);
                return false;
            }
             
        }
    }
}
