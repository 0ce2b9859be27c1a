/*
 * Keeps a list of named car settings and applies serialized setup data to a CarDynamics object.
 * LoadSetting adds a temporary Setup component to the car's GameObject, has it load the data, then
 * destroys it immediately.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnityCarSettingsProcessor
{
    public List<CarSetting> settings;

    private readonly string defaultSettingsPath = "Assets/CarSettings/";

    public UnityCarSettingsProcessor()
    {
        settings = new List<CarSetting>();
    }

    public void LoadSetting(string data, CarDynamics carDynamics)
    {
        Setup loadProcessor = carDynamics.gameObject.AddComponent<Setup>();
        loadProcessor.LoadSetup(data);
        GameObject.DestroyImmediate(loadProcessor);
    }

    public class CarSetting
    {
        public string settingName;
        public CarDynamics carDynamics;

        public CarSetting()
        {
            settingName = string.Empty;
        }
    }
}
