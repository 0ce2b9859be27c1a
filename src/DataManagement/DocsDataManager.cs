/*
 * Saves and loads typed data under a string key. SaveData serializes the value with Serializer,
 * Base64-encodes the bytes and stores the string through RemotePrefsAgent, then calls Save.
 * LoadData reads that string back, decodes it and deserializes it. The file helpers build paths
 * from IOUtils.DataPath, the key and a .txt extension, but ReadData and the private SaveData both
 * route to the prefs variants.
 */
using UnityEngine;
using System.IO;
using System;

namespace DataManagement
{
    public class DocsDataManager
    {
        /// <summary>
        /// Returns default(T) (null for reference types, zero for numbers) when nothing is stored
        /// under path, and logs the missing key instead of throwing.
        /// </summary>
        public T LoadData<T>(string path)
        {
            byte[] serializedData = ReadData(path);
            T loadedInstance = default(T);
            if (serializedData != null)
            {
                loadedInstance = Deserialize<T>(serializedData);
            }
            else
            {
                Debug.Log(loadingError+path);
            }
            return loadedInstance;
        }

        /// <summary>
        /// The default source is remote prefs, so a subclass can override this to read through
        /// ReadDataFile instead.
        /// </summary>
        protected virtual byte[] ReadData(string path)
        {
            return ReadDataPrefs(path);
        }

        protected virtual byte[] ReadDataFile(string path)
        {
            string fullPath = IOUtils.DataPath + path + fileExtension;
            if (File.Exists(fullPath))
            {
                return File.ReadAllBytes(fullPath);
            }
            else
            {
                return null;
            }
        }

        protected virtual void ClearOldDataFile(string path)
        {
            string fullPath = IOUtils.DataPath + path + fileExtension;
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        protected virtual byte[] ReadDataPrefs(string path)
        {
            string serializedData = PluginAgents.RemotePrefsAgent.GetString(path, string.Empty);
            // An empty stored string counts as missing, so a key holding "" loads as default(T).
            if (!string.IsNullOrEmpty(serializedData))
            {
                return Convert.FromBase64String(serializedData);
            }
            else
            {
                return null;
            }
        }

        public void SaveData<T>(string path, T data)
        {
            byte[] serialized = Serialize(data);
            // A null or zero-length result is not written, so any earlier value stored under the
            // same key stays in place.
            if(serialized!=null && serialized.Length!=0)
            {
                SaveData(serialized, path);
            }
        }

        private void SaveData(byte[] serialized, string path)
        {
            SaveDataPrefs(serialized, path);
        }

        private void SaveDataFile(byte[] serialized, string path)
        {
            path = IOUtils.DataPath + path + fileExtension;
            // Everything before the last '/' is taken as the directory, so the full path must
            // contain a '/'; otherwise LastIndexOf returns -1 and Substring throws.
            string directory = path.Substring(0, path.LastIndexOf('/'));
            IOUtils.CreateDirectory(directory);
            File.WriteAllBytes(path, serialized);
        }

        private void SaveDataPrefs(byte[] serialized, string path)
        {
            PluginAgents.RemotePrefsAgent.SetString(path,Convert.ToBase64String(serialized));
            PluginAgents.RemotePrefsAgent.Save();
        }
        protected string GetFullDirectory(string dataPathRelativeDirectory)
        {
            return IOUtils.DataPath + dataPathRelativeDirectory;
        }

        protected byte[] Serialize<T>(T toSerialize)
        {
            return Serializer.Serialize(toSerialize);
        }

        protected T Deserialize<T>(byte[] serializedData)
        {
            return Serializer.Deserialize<T>(serializedData);
        }

        protected readonly string fileExtension = ".txt";
        protected readonly string loadingError = "====DATA LOADING: File not found at ";
    }
}
