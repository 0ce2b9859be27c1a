/*
 * Swaps the shaders of scene materials according to a device performance class. Once the
 * application is initialized, it waits for the menu scene or a gameplay level to load, then scans
 * every renderer's shared materials and records each material's original shader key (the shader
 * name, plus the blend mode for Standard shaders). InitFunctionalityParams publishes one parameter
 * set per performance class in localParameters; SetParameters receives such a set, builds a
 * key-to-replacement-shader map and applies it. changeShaders runs both after a level load and
 * after parameters change, using whatever map and material list exist at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Performance;
using Object = UnityEngine.Object;

public class ChangeShadersOnTargetPerformance : ChangeParametersOnTargetPerformanceBaseClass
{
    /// <summary>
    /// Parameter key shared by InitFunctionalityParams, which writes a performance class name under
    /// it, and SetParameters, which reads that name back.
    /// </summary>
    readonly string qualityChangedKey = "qualityChanged";
    readonly string deviceTypeChanged = "deviceTypeChanged";

    #region Serializeble Class

    [Serializable]
    public class ShaderQualityCahnge
    {
        public Shader baseShader;
        public StandardShaderMode mode;
        public ShaderQualityPair[] shaderQualityPair;
        public ShaderDeviceTypePair[] shaderDeviceTypePair;
    }

    [Serializable]
    public class ShaderQualityPair
    {
        public DevicePerformanceClass devicePerformance;
        public Shader changeToShader;
    }

    [Serializable]
    public class ShaderDeviceTypePair
    {
        public Shader changeToShader;
    }

    #endregion

    /// <summary>
    /// Maps each tracked material to the key of the shader it had when first seen, so later scans
    /// still find its original key after its shader was swapped.
    /// </summary>
    public Dictionary<Material, string> gameObjectsBaseShaderList = new Dictionary<Material, string>();
    /// <summary>
    /// Maps a base shader key, in the format built by ShaderAndModeName, to its replacement shader;
    /// it is rebuilt on every SetParameters call.
    /// </summary>
    protected Dictionary<string, Shader> shadersPair = new Dictionary<string, Shader>();
    public ShaderQualityCahnge[] shaderQualityChange;

    /// <summary>
    /// Declaration order gives the integer values read from a Standard material's _Mode float by
    /// ExShaderName, e.g. 2 is Fade.
    /// </summary>
    public enum StandardShaderMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent,
    }

    protected override void Awake()
    {
        shadersPair = new Dictionary<string, Shader>();
        if (ApplicationInitialization.IsInitialized)
        {
            InitQuality();
        }
        else
        {
            ApplicationInitialization.InitializedEvent += this.InitQuality;
        }
    }

    void InitQuality()
    {
        // Unsubscribing first means a later InitializedEvent cannot run this setup again; removing
        // a handler that was never added does nothing.
        ApplicationInitialization.InitializedEvent -= this.InitQuality;

        this.functionality = PerformanceFunctionality.NONE;

        // Without a GameManager yet, setup waits for a scene load; otherwise the current scene is
        // handled at once.
        if (ParkingGame.Gameplay.GameManager.Instance == null)
        {
            UnitySceneManager.LoadSceneFinished += HandleLoadSceneFinished;
        }
        else
        {
            // An empty name never equals "menu", so this call only subscribes to the GameManager's
            // LevelLoaded event.
            HandleLoadSceneFinished(string.Empty);
        }

        // base.Awake runs here rather than in Awake, so the base class setup also waits for
        // application initialization.
        base.Awake();
    }

    void HandleLoadSceneFinished(string sceneName)
    {
        // The menu scene gets shaders applied immediately; any other scene waits for the
        // GameManager's LevelLoaded event.
        if (sceneName == "menu")
        {
            LevelLoaded();
        }
        else
        {
            if(ParkingGame.Gameplay.GameManager.Instance != null)
            {
                ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (ParkingGame.Gameplay.GameManager.Instance != null)
        {
            ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }
    }

    void HandleLevelLoaded()
    {
        LevelLoaded();
    }

    void LevelLoaded()
    {
        // The material list is refreshed first because changeShaders only touches materials
        // already tracked.
        UpdateGameObjectList();
        changeShaders();
    }

    protected override bool SetParameters(Dictionary<string, string> parameters)
    {
        // Starting from an empty map means a parameter set without matching rules leaves it empty,
        // so changeShaders changes nothing and returns false.
        shadersPair = new Dictionary<string, Shader>();

        if (parameters.Keys.Contains(qualityChangedKey))
        {
            var value = parameters[qualityChangedKey];
            for (int i = 0; i < shaderQualityChange.Length; i++)
            {
                for (int j = 0; j < shaderQualityChange[i].shaderQualityPair.Length; j++)
                {
                    // Compares enum names, so the value written by InitFunctionalityParams for a
                    // class equals that class's ToString(); a later rule producing the same shader
                    // key overwrites an earlier one.
                    if (shaderQualityChange[i].shaderQualityPair[j].devicePerformance.ToString() == value)
                    {
                        shadersPair[ShaderAndModeName(shaderQualityChange[i].baseShader, shaderQualityChange[i].mode)] = shaderQualityChange[i].shaderQualityPair[j].changeToShader;
                    }
                }
            }
        }
        else if (parameters.Keys.Contains(deviceTypeChanged))
        {
            var value = parameters[deviceTypeChanged];
            for (int i = 0; i < shaderQualityChange.Length; i++)
            {
                for (int j = 0; j < shaderQualityChange[i].shaderDeviceTypePair.Length; j++)
                {

                }
            }
        }

        return changeShaders();
    }

    bool changeShaders()
    {
        // True once any tracked material's original key is mapped, even if that material already
        // uses the target shader; an empty map returns false without scanning.
        bool anyShaderMapped = false;
        if (shadersPair.Count > 0)
        {
            foreach (var entry in gameObjectsBaseShaderList)
            {
                if (gameObjectsBaseShaderList.Keys.Contains(entry.Key) && shadersPair.Keys.Contains(entry.Value))
                {
                    anyShaderMapped = true;
                    // Reassigning only on an actual change means the render queue helper runs only
                    // for materials whose shader really switches.
                    if (entry.Key.shader != shadersPair[entry.Value])
                    {
                        entry.Key.shader = shadersPair[entry.Value];
                        ParkingGame.Util.setBackStandardShaderRenderQueue(entry.Key);
                    }
                }
            }

            return anyShaderMapped;
        }
        else
            return anyShaderMapped;
    }

    #region searchObjects
    protected void UpdateGameObjectList()
    {
        var renderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];
        Dictionary<Material, string> gameObjectsTempShaderList = new Dictionary<Material, string>();
        if (renderers != null)
        {
            foreach (var renderer in renderers)
            {
                foreach (var mat in renderer.sharedMaterials)
                {
                    // A material shared by several renderers, or listed twice, is recorded once;
                    // empty material slots are skipped.
                    if (mat != null && !gameObjectsTempShaderList.Keys.Contains(mat))
	                {
                        // Known materials keep their recorded key because their current shader may
                        // already be a replacement whose name matches no rule.
                        if (gameObjectsBaseShaderList.Keys.Contains(mat))
                        {
                            gameObjectsTempShaderList.Add(mat, gameObjectsBaseShaderList[mat]);
                        }
                        else
                        {
                            gameObjectsTempShaderList.Add(mat, ExShaderName(mat));
                        }
                    }
                }
            }

            var readyToWorkShaders = gameObjectsBaseShaderList.Where(p => !gameObjectsTempShaderList.Any(q => q.Key == p.Key));
            readyToWorkShaders.Where(p =>
                {
                    var shader = shadersPair[p.Value];
                    p.Key.shader = shader;
                    return shader ? true : false;
                });
            
            // Materials no longer used by any found renderer drop out of tracking here.
            gameObjectsBaseShaderList = gameObjectsTempShaderList;
        }
        else
        {
            gameObjectsBaseShaderList = new Dictionary<Material, string>();
        }
    }

    protected override void InitFunctionalityParams(PerformanceFunctionality func)
    {
        localParameters = new DisabledFunctionalityParams();

        localParameters.functionalityType = PerformanceFunctionality.QUALITY_SETTINGS;

        var classListTemp = new System.Collections.Generic.List<DisabledClassParam>();
        var deviceListTemp = new System.Collections.Generic.List<DisabledDeviceParam>();

        // With no rules, classParams and deviceParams are left unset on the new parameters object.
        if (shaderQualityChange.Length == 0)
        {
        }
        else
        {
            for (int i = 0; i < shaderQualityChange.Length; i++)
            {
                for (int j = 0; j < shaderQualityChange[i].shaderQualityPair.Length; j++)
                {
                    // One class entry per distinct performance class across all rules: two rules
                    // listing the same class yield a single entry.
                    if (!classListTemp.Exists(l => l.performanceClass == shaderQualityChange[i].shaderQualityPair[j].devicePerformance))
                    {
                        var cdParam = new DisabledClassParam();
                        cdParam.performanceClass = shaderQualityChange[i].shaderQualityPair[j].devicePerformance;
                        cdParam.parameters = new Dictionary<string, string>();
                        cdParam.parameters[qualityChangedKey] = shaderQualityChange[i].shaderQualityPair[j].devicePerformance.ToString();
                        classListTemp.Add(cdParam);
                    }
                    
                }

                for (int j = 0; j < shaderQualityChange[i].shaderDeviceTypePair.Length; j++)
                {
                    
                }
            }

            localParameters.classParams = classListTemp.ToArray();
            // deviceListTemp is never filled, so deviceParams becomes an empty array.
            localParameters.deviceParams = deviceListTemp.ToArray();
        }
    }
    #endregion

    string ExShaderName(Material mat)
    {
        // Builds the lookup key from a live material: for Standard shaders the _Mode float is cast
        // to StandardShaderMode, so _Mode 1 gives "Standard_Cutout"; any other shader uses its
        // name alone.
        return mat.shader.name +
            (mat.shader.name == "Standard" || mat.shader.name == "Standard (Specular setup)" ?
                "_" + (StandardShaderMode)(int)mat.GetFloat("_Mode") :
                string.Empty);
    }

    string ShaderAndModeName(Shader shader, StandardShaderMode mode)
    {
        // Uses the same key format for a configured rule, so "Standard (Specular setup)" with mode
        // Fade gives "Standard (Specular setup)_Fade", matching materials keyed by ExShaderName.
        return shader.name +
            (shader.name == "Standard" || shader.name == "Standard (Specular setup)" ?
                "_" + mode.ToString() :
                string.Empty);
    }
}
