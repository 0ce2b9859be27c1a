/*
 * Makes a set of level objects see-through by swapping their shared materials to the
 * Transparent/Diffuse shader with a 30% black colour, and puts the recorded shaders and colours
 * back again. Init gathers the unique non-null shared materials from every renderer under the
 * given objects and records each one's shader and colour in parallel arrays. SetTransparency then
 * switches them between the two states. Because shared materials are edited, every renderer using
 * them changes too. Level preload, restart and finish restore opacity and drop the list, so Init
 * must run again before further use. Triggering the lift camera forces opacity, and destruction
 * restores opacity as well.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame;
using UnityEngine;

public class ObjectTransparencyController : MonoBehaviour 
{
    /// <summary>
    /// Materials without this property are not read for a colour.
    /// </summary>
    private readonly string colorPropertyName = "_Color";

    public Material[] materials;
    public Shader[] defaultShaders;
    /// <summary>
    /// Parallel to materials by index; defaultShaders is too.
    /// </summary>
    public Color[] defaultColors;

    public Shader defaultTransparentShader;
    public Color defaultColorTransparent;

    /// <summary>
    /// Guards SetTransparency against repeating the current state.
    /// </summary>
    private bool currentTransparencyState;
    private bool cachedTransparencyState;

    /// <summary>
    /// This material is never swapped; instead crateToIgnore is hidden while the others are
    /// transparent and shown again on restore.
    /// </summary>
    public Material materialToIgnore;
    public PortCustoms.CrateAnimation crateToIgnore;

    void Awake()
    {
        // Requires GameManager.Instance to exist by the time this object wakes.
        GameManager.Instance.LevelPreload += HandleGameRestart;
        GameManager.Instance.GameRestart += HandleGameRestart;
        GameManager.Instance.GameFinished += HandleGameRestart;

        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
    }

    private void OnDestroy()
    {
        if(GameManager.Instance != null)
        {
            GameManager.Instance.LevelPreload -= HandleGameRestart;
            GameManager.Instance.GameRestart -= HandleGameRestart;
            GameManager.Instance.GameFinished -= HandleGameRestart;
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }

        if(LiftCameraController.Instance != null)
        {
            LiftCameraController.Instance.LiftCamTriggered -= LiftCameraController_Instance_LiftCamTriggered;
        }

        // Shared materials outlive this component, so they are put back to their recorded look
        // here.
        SetTransparency(false);
    }

    private void HandleLevelLoaded()
    {
        if (LiftCameraController.Instance != null)
        {
            LiftCameraController.Instance.LiftCamTriggered += LiftCameraController_Instance_LiftCamTriggered;
        }
    }

    private void LiftCameraController_Instance_LiftCamTriggered()
    {
        if (currentTransparencyState)
        {
            // Only set when transparency was on at the moment the lift camera triggered.
            cachedTransparencyState = true;

            SetTransparency(false);
        }
    }

    private void HandleGameRestart()
    {
        SetTransparency(false);
        // With materials null, SetTransparency returns immediately until Init is called again.
        materials = null;
    }

    public void Init(GameObject[] materialObjects)
    {
        // Assumes the materials are opaque right now, since the next call compares against this
        // value.
        currentTransparencyState = false;
        
        defaultTransparentShader = Shader.Find("Transparent/Diffuse");
        defaultColorTransparent = new Color(0, 0, 0, 0.3f);

        List<Material> materialList = new List<Material>();
        for(int i = 0; i < materialObjects.Length; i++)
        {
            Renderer[] renderers = materialObjects[i].GetComponentsInChildren<Renderer>();
            for (int j = 0; j < renderers.Length; j++)
            {
                AddMaterialsToList(renderers[j].sharedMaterials, ref materialList);
            }
        }
        materials = materialList.ToArray();

        defaultShaders = new Shader[materials.Length];
        defaultColors = new Color[materials.Length];
        for (int i = 0; i < materials.Length; i++)
        {
           
            defaultShaders[i] = Shader.Find(materials[i].shader.name);
            // If the property is missing, that entry keeps the array's default Color.
            if (materials[i].HasProperty(colorPropertyName))
            {
                defaultColors[i] = materials[i].color;
            }
        }
    }

    private void AddMaterialsToList(Material[] materials, ref List<Material> materialList)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            // Null slots are skipped and a material shared by several renderers is stored once, so
            // each is swapped and restored a single time.
            if (!materialList.Contains(materials[i]) && materials[i] != null)
            {
                materialList.Add(materials[i]);
            }
        }
    }

    public void SetTransparency(bool transparencyState)
    {
        // Returns early when the requested state is already current, and when Init has not run
        // since the last reset.
        if (currentTransparencyState == transparencyState || materials == null)
        {
            return;
        }

        currentTransparencyState = transparencyState;
        // While the lift camera is active, a request for transparency runs the restore branch
        // instead, yet currentTransparencyState still records true.
        if (transparencyState && !LiftCameraController.IsActive)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i] != null)
                {
                    if (materials[i] != materialToIgnore)
                    {
                        materials[i].shader = defaultTransparentShader;
                        materials[i].color = defaultColorTransparent;
                    }
                    else if (crateToIgnore != null)
                    {
                        crateToIgnore.DecideIfToShowUp(false);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i] != null)
                {
                    if (materials[i] != materialToIgnore)
                    {
                        materials[i].shader = defaultShaders[i];
                        materials[i].color = defaultColors[i];
                        Util.setBackStandardShaderRenderQueue(materials[i]);
                    }
                    else if (crateToIgnore != null)
                    {
                        crateToIgnore.DecideIfToShowUp(true);
                    }
                }

            }
        }
    }
}
