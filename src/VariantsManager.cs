/*
 * Chooses and stores an experiment variant for each entry in ExperimentsTable for one scene type.
 * On Start, if application initialization has finished and the device has internet access, the
 * parameterless GetVariants runs; otherwise GetVariants(0) runs. On the first run each non-null
 * entry is given a variant and saved, then isFirstTime is cleared; later runs only load the saved
 * variant.
 */
using UnityEngine;


public class VariantsManager : MonoBehaviour
{
    public bool isFirstTime = true;
    public Variants[] ExperimentsTable;
    public SceneType type;

    int[] variants;

    void Start()
    {
        if (ApplicationInitialization.IsInitialized)
            if (Application.internetReachability != NetworkReachability.NotReachable)
                HandlePluginManagerIsReady();
            else
                GetVariants(0);
        else
            GetVariants(0);
    }

    void HandlePluginManagerIsReady()
    {
        GetVariants();
    }

    /// <summary>
    /// Offline or before initialization, every entry on the first run gets variant 0 rather than a
    /// random one.
    /// </summary>
    void GetVariants(int defaultVariant)
    {
        Debug.LogError("enable variants is true");

        if (isFirstTime)
        {
            for (int i = 0; i < ExperimentsTable.Length; i++)
            {
                if (ExperimentsTable != null && ExperimentsTable[i] != null)
                {
                    ExperimentsTable[i].SetVariantEnable(0, type);
                    ExperimentsTable[i].SaveVariant(type);
                }
            }
            isFirstTime = false;
        }
        else
        {
            for (int i = 0; i < ExperimentsTable.Length; i++)
            {
                if (ExperimentsTable != null && ExperimentsTable[i] != null)
                    ExperimentsTable[i].LoadVariant(type);
            }
        }
    }

    void GetVariants()
    {
        if (isFirstTime)
        {
            for (int i = 0; i < ExperimentsTable.Length; i++)
            {
                if (ExperimentsTable != null && ExperimentsTable[i] != null)
                {
                    // Random.Range with int arguments excludes the upper bound, so for example 3
                    // ButtonVariants yield index 0, 1 or 2.
                    ExperimentsTable[i].SetVariantEnable(Random.Range(0, ExperimentsTable[i].ButtonVariants.Length), type);
                    ExperimentsTable[i].SaveVariant(type);
                }
            }
            isFirstTime = false;
        }
        else
        {
            for (int i = 0; i < ExperimentsTable.Length; i++)
            {
                if (ExperimentsTable != null && ExperimentsTable[i] != null)
                    ExperimentsTable[i].LoadVariant(type);
            }
        }
    }
}
