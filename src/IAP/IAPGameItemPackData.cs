/*
 * Serializable record of one game item and the quantity a pack grants.
 */
using System;

namespace IAP
{
    [Serializable]
    public class IAPGameItemPackData
    {
        public GameItemID itemID;
        public int count;
    }
}
