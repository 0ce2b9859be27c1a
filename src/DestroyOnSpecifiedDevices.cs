/*
 * Turns a GameObject off when the current device or performance class falls under a
 * disabled-functionality rule. The rule starts from the inspector's functionality type and class.
 * Remote settings then override its device and class lists wherever they define them. Start
 * evaluates the rule if DevicePerformance is already initialized, and the rule is evaluated again
 * on each initialization or class-change event. Those handlers are added in Start and removed in
 * OnDestroy. For mirrors, the object is never reactivated here; only the EnableInCabView
 * component's forceMirrorOff flag is switched to match.
 */
using Performance;
using UnityEngine;

/// <summary>
/// deactivates the object on devices or performance classes for which its functionality is disabled
/// </summary>
public class DestroyOnSpecifiedDevices : MonoBehaviour
{
    private DisabledFunctionalityParams specifiedFunctionality;
    public PerformanceFunctionality functionalityType;
    public DevicePerformanceClass performanceClass;
    
    // Use this for initialization
    void Start()
    {
        Performance.DevicePerformance.Instance.PerformanceInitialized += HandleInitializedEvent;
        DevicePerformance.Instance.PerformanceClassChanged += HandlePerformanceClassChanged;
        if (Performance.DevicePerformance.Instance.IsInitialized)
        {
            CheckDestroy();
        }
    }

    private void HandlePerformanceClassChanged()
    {
        CheckDestroy();
    }

    private void OnDestroy()
    {
        Performance.DevicePerformance.Instance.PerformanceInitialized -= HandleInitializedEvent;
        Performance.DevicePerformance.Instance.PerformanceClassChanged -= HandlePerformanceClassChanged;
    }

    private void HandleInitializedEvent()
    {
        CheckDestroy();
    }

    private void CheckDestroy()
    {
        InitSpecifiedDevices();
        // With NONE the remote lookup is skipped, so only the local class rule built in
        // InitSpecifiedDevices applies.
        if (specifiedFunctionality.functionalityType != PerformanceFunctionality.NONE)
        {
            DisabledFunctionalityParams remoteParams = 
                Performance.DevicePerformance.Instance.GetRemoteSettings(specifiedFunctionality.functionalityType);
            // Remote device and class params each replace the local ones when the remote settings
            // define them.
            if (remoteParams != null)
            {
                if (remoteParams.DevicesDefined)
                {
                    specifiedFunctionality.deviceParams = remoteParams.deviceParams;
                }

                if (remoteParams.ClassDefined)
                {
                    specifiedFunctionality.classParams = remoteParams.classParams;
                }
            }
        }
        
        // The object is disabled if the device is listed, or if the rule's class is slower than or
        // equal to performanceClass.
        if (Performance.DevicePerformance.Instance.ContainsCurrentDevice(specifiedFunctionality) || 
            Performance.DevicePerformance.Instance.ClassSlowerEqual(specifiedFunctionality, performanceClass))
        {
            gameObject.SetActive(false);
            if (functionalityType == PerformanceFunctionality.MIRRORS)
            {
                EnableInCabView enableInCabView = GetComponent<EnableInCabView>();
                if (enableInCabView)
                {
                    enableInCabView.forceMirrorOff = true;
                }
            }
        }
        else if (functionalityType == PerformanceFunctionality.MIRRORS)
        {
            // For mirrors this branch only clears forceMirrorOff and leaves the active state as it
            // is. Other functionality types fall through and are reactivated.
            EnableInCabView enableInCabView = GetComponent<EnableInCabView>();
            if (enableInCabView)
            {
                enableInCabView.forceMirrorOff = false;
            }
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    private void InitSpecifiedDevices()
    {
        // The rule is built only once. Remote overrides written into it therefore persist across
        // later checks.
        if (specifiedFunctionality == null)
        {
        specifiedFunctionality = new DisabledFunctionalityParams();
        specifiedFunctionality.functionalityType = functionalityType;
        specifiedFunctionality.classParams = new DisabledClassParam[]
        {
            new DisabledClassParam(performanceClass, null)
        };
        }
    }
}
