/*
 * Routes preference reads and writes to a remote preference store when its wrapper reports itself
 * available, and to Unity's local PlayerPrefs otherwise. The wrapper is created once in the static
 * constructor, and its isAvailable flag is checked on every call, so the chosen store can differ
 * from one call to the next. Writes go to only one store. Reads ask the remote store and pass the
 * local value as its fallback. DeleteAll and Save act on the local store first and then, when
 * available, on the remote one.
 */
using RemotePrefs;
using System;
using UnityEngine;

namespace PluginAgents
{
    public static class RemotePrefsAgent
    {
        private static IRemotePrefsNative remotePrefsWrapper;

        public static Action RemotePrefsLoadedHandler;

        static RemotePrefsAgent()
        {
            // Every platform gets the Android wrapper here, and every other member uses this
            // single instance.
            remotePrefsWrapper = new RemotePrefsAndroid();
        }

        private static void HandlePrefsLoaded()
        {
            // Invoking a null delegate throws, so the callback fires only when something has
            // subscribed.
            if (RemotePrefsLoadedHandler != null)
            {
                RemotePrefsLoadedHandler();
            }
        }

        public static bool IsRemotePrefsAvailable()
        {
            return remotePrefsWrapper.isAvailable;
        }

        public static void SetString(string key, string value)
        {
            // The value goes to exactly one store, so a write made while the remote store is
            // unavailable stays local only.
            if (remotePrefsWrapper.isAvailable)
            {
                remotePrefsWrapper.SetString(key, value);
            }
            else
            {
                PlayerPrefs.SetString(key, value);
            }
        }

        public static void SetInt(string key, int value)
        {
            if (remotePrefsWrapper.isAvailable)
            {
                remotePrefsWrapper.SetInt(key, value);
            }
            else
            {
                PlayerPrefs.SetInt(key, value);
            }
        }

        public static void SetFloat(string key, float value)
        {
            if (remotePrefsWrapper.isAvailable)
            {
                remotePrefsWrapper.SetFloat(key, value);
            }
            else
            {
                PlayerPrefs.SetFloat(key, value);
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            if (remotePrefsWrapper.isAvailable)
                return remotePrefsWrapper.GetString(key, PlayerPrefs.GetString(key, defaultValue));
            else
                return PlayerPrefs.GetString(key, defaultValue);
        }

        public static string GetString(string key)
        {
            if (remotePrefsWrapper.isAvailable)
                return remotePrefsWrapper.GetString(key, PlayerPrefs.GetString(key));
            else
                return PlayerPrefs.GetString(key);
        }

        public static int GetInt(string key, int defaultValue)
        {
            if (remotePrefsWrapper.isAvailable)
                return remotePrefsWrapper.GetInt(key, PlayerPrefs.GetInt(key, defaultValue));
            else
                return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static int GetInt(string key)
        {
            if (remotePrefsWrapper.isAvailable)
                return remotePrefsWrapper.GetInt(key, PlayerPrefs.GetInt(key));
            else
                return PlayerPrefs.GetInt(key);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            if (remotePrefsWrapper.isAvailable)
                return remotePrefsWrapper.GetFloat(key, PlayerPrefs.GetFloat(key, defaultValue));
            else
                return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static float GetFloat(string key)
        {
            // A missing key therefore reads as 0.0f, the same result as PlayerPrefs.GetFloat
            // without a default.
            return GetFloat(key, 0.0f);
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
            if (remotePrefsWrapper.isAvailable)
            {
                // Synchronize follows the reset, just as Save calls it after writes.
                remotePrefsWrapper.ResetAllValues();
                remotePrefsWrapper.Synchronize();
            }
        }

        public static void Save()
        {
            PlayerPrefs.Save();
            if (remotePrefsWrapper.isAvailable)
            {
                remotePrefsWrapper.Synchronize();
            }
        }
    }
}
