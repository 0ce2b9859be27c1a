/*
 * Base for loaders that read bundled TextAssets through Resources.Load and turn their bytes into
 * objects, with subclasses choosing the format by implementing Serialize and Deserialize. LoadData
 * returns default(T) when the asset is missing or is not a TextAsset.
 */
using UnityEngine;

namespace DataManagement
{
    public abstract class ResourcesDataManager
    {
        public T LoadData<T>(string path)
        {
            byte[] serializedData = ReadDataFile(path);
            T loadedInstance = default(T);
            if (serializedData != null)
            {
                loadedInstance = Deserialize<T>(serializedData);
            }
            return loadedInstance;
        }

        protected virtual byte[] ReadDataFile(string path)
        {
            TextAsset asset = Resources.Load(path) as TextAsset;
            if (asset != null)
            {
                return asset.bytes;
            }
            else
            {
                return null;
            }
        }

        protected abstract byte[] Serialize<T>(T toSerialize);
        protected abstract T Deserialize<T>(byte[] serializedData);

        protected readonly string loadingError = "==== DATA LOADING: Error loading at ";
    }
}
