/*
 * Saves and loads the single ShopData record at "Store/StoreData" through the base class's
 * SaveData and LoadData, behind static methods that use one lazily created instance. Saving first
 * creates the Store/ directory. When LoadData returns null, loading falls back to a fresh ShopData
 * with 100000 currency and empty dictionaries.
 */
using System.Xml.Serialization;

using UnityEngine;

namespace IAP
{
    public class StoreDataManager : DataManagement.DocsDataManager
    {
        readonly string relativeFilePath = "Store/";     // leave this same for all
        readonly string fileName = "StoreData";     // leave this same for all

        private static StoreDataManager instance;
        private static StoreDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StoreDataManager();
                }

                return instance;
            }
        }

        private string FilePath { get => relativeFilePath + fileName; }


        public static void SaveStoreData(ShopData data)
        {
            Instance.saveStoreData(data);
        }
        private void saveStoreData(ShopData data)
        {
            // The directory is created before SaveData is called, because the path passed to
            // SaveData lies inside it.
            IOUtils.CreateDirectoryInDataPath(relativeFilePath);

            SaveData(FilePath, data);
        }

        public static ShopData LoadStoreData()
        {
            return Instance.loadStoreData();
        }
        private ShopData loadStoreData()
        {
            ShopData data = LoadData<ShopData>(FilePath);
            if (data == null)
            {
                data = new ShopData();
            }
            return data;
        }
    }
}
