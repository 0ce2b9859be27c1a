/*
 * Loads per-vehicle upgrade settings from Unity Resources text assets and tracks each vehicle's
 * upgrade level in the garage config. Asset paths are built from a fixed base folder, the vehicle
 * type name and a two-digit level number. An optional trailer asset sits next to each level asset
 * and shares its path plus a suffix. The highest available level is found by counting the level
 * assets in the vehicle's folder. Upgrading and downgrading change the stored level and save the
 * config only when the level actually changes.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Garage
{
    public static class GarageUpgrades
    {
        private const string resourcesBasePath = "UnityCarSettingsUpgrades/";
        private const string filename = "upgradeLevel";

        /// <summary>
        /// Level 3 gives a path ending in "/upgradeLevel03", because the "D2" format pads to two
        /// digits; levels below 1 give null.
        /// </summary>
        private static string GetResourcesFilePath(VehicleType vehicleType, int level)
        {
            if (level < 1) return null;
            return GetResourcesDirectoryPath(vehicleType) + "/" + filename + level.ToString("D2");
        }

        private static string GetResourcesDirectoryPath(VehicleType vehicleType)
        {
            return resourcesBasePath + vehicleType.ToString();
        }

        public static void LoadUpgradedUnityCarSettings(VehicleType vehicleType)
        {            
            int level = GarageConfigDataManager.Instance.Config.GetSerializableParameters(vehicleType).upgradeLevel;
            LoadUpgradedUnityCarSettings(vehicleType, level);
        }
        
        public static void LoadUpgradedUnityCarSettings(VehicleType vehicleType, int level)
        {            
            // Level 0 or below means no upgrade, so no settings are loaded.
            if (level <= 0) return;

            TextAsset data = Resources.Load(GetResourcesFilePath(vehicleType, level)) as TextAsset;
            // The trailer asset uses the level path plus the trailer suffix and is optional; when
            // it is absent, null is passed in its place.
            TextAsset trailerData = Resources.Load(GetResourcesFilePath(vehicleType, level) + SettingsLoader.trailerAppendix) as TextAsset;

            if (data != null)
            {
                if (trailerData != null)
                {
                    SettingsLoader.LoadCar(data.text, trailerData.text);
                }
                else
                {
                    SettingsLoader.LoadCar(data.text, null);
                }
            }
            else
            {
                // A missing level asset only logs a warning and leaves the current settings
                // unchanged.
                Debug.LogWarning("GarageUpgrade: trying to load settings at path \"" + GetResourcesFilePath(vehicleType, level) + "\" - file is missing");
            }
        }

        public static int GetMaxUpgradeLevelForVehicle(VehicleType vehicleType)
        {
            var resources = Resources.LoadAll(GetResourcesDirectoryPath(vehicleType));
            var sortedNames = resources.Select(x => x.name).OrderBy(x => x).ToArray();
            // Trailer assets are excluded, so each level counts once even if it has a trailer
            // file.
            var files = sortedNames.Where(x => !x.EndsWith(SettingsLoader.trailerAppendix) && x.StartsWith(filename)).ToArray();
            return files.Length;
        }

        public static bool UpgradeVehicle(VehicleType vehicleType)
        {
            var parameters = GarageConfigDataManager.Instance.Config.GetSerializableParameters(vehicleType);
            // The stored maxUpgradeLevel caps upgrades, and false reports that nothing changed.
            if (parameters.upgradeLevel >= parameters.maxUpgradeLevel) return false;

            parameters.upgradeLevel++;
            
            // The config is saved only after a successful change.
            GarageConfigDataManager.Instance.SaveGarageConfig();
            return true;
        }

        public static bool DowngradeVehicle(VehicleType vehicleType)
        {
            var parameters = GarageConfigDataManager.Instance.Config.GetSerializableParameters(vehicleType);
            if (parameters.upgradeLevel <= 0) return false;

            parameters.upgradeLevel--;
            
            GarageConfigDataManager.Instance.SaveGarageConfig();
            return true;
        }
    }
}
