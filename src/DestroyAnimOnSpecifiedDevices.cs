/*
 * Removes the Animation component from this GameObject when the device performance service reports
 * that the current device is listed, or that its class is no faster than the configured one. Start
 * subscribes to the service's initialization event and also checks at once if the service is
 * already initialized, so the check runs whichever comes first. OnDestroy unsubscribes. The check
 * builds its parameters lazily from the inspector fields, then lets remote settings replace the
 * device list and the class list wherever those are defined.
 */
using UnityEngine;

public class DestroyAnimOnSpecifiedDevices : MonoBehaviour
{
    /// <summary>
    /// Built once, on the first check, from the inspector fields and then reused, so remote
    /// overrides written into it persist across later checks.
    /// </summary>
    Performance.DisabledFunctionalityParams specifiedFunctionality;
    public Performance.PerformanceFunctionality functionalityType;
    public Performance.DevicePerformanceClass performanceClass;

    void Start()
    {
        Performance.DevicePerformance.Instance.PerformanceInitialized += HandleInitializedEvent;
        if (Performance.DevicePerformance.Instance.IsInitialized)
            CheckDestroy();
    }

    void OnDestroy()
    {
        Performance.DevicePerformance.Instance.PerformanceInitialized -= HandleInitializedEvent;
    }

    void HandleInitializedEvent()
    {
        CheckDestroy();
    }

    void CheckDestroy()
    {
        InitSpecifiedDevices();
        // Remote settings are queried only when a functionality type is set; UNDEFINED keeps the
        // locally built parameters unchanged.
        if (specifiedFunctionality.functionalityType != Performance.PerformanceFunctionality.UNDEFINED)
        {
            Performance.DisabledFunctionalityParams newParams =
                Performance.DevicePerformance.Instance.GetRemoteSettings(specifiedFunctionality.functionalityType);
            Debug.Log(specifiedFunctionality.functionalityType + ":" + newParams == null);
            if (newParams != null)
            {
                // devices list is defined explicitly in remote settings - override it
                if (newParams.DevicesDefined)
                    specifiedFunctionality.deviceParams = newParams.deviceParams;
                // performance class is defined explicitly in remote settings - override it also
                if (newParams.ClassDefined)
                    specifiedFunctionality.classParams = newParams.classParams;
            }
        }


        if (Performance.DevicePerformance.Instance.ContainsCurrentDevice(specifiedFunctionality) ||
            Performance.DevicePerformance.Instance.ClassSlowerEqual(specifiedFunctionality, performanceClass))
        {
            Destroy(gameObject.GetComponent<Animation>());
        }
    }

    void InitSpecifiedDevices()
    {
        if (specifiedFunctionality == null)
        {
            specifiedFunctionality = new Performance.DisabledFunctionalityParams();
            specifiedFunctionality.functionalityType = functionalityType;
            specifiedFunctionality.classParams = new Performance.DisabledClassParam[]
            {
                new Performance.DisabledClassParam(performanceClass, null)
            };
        }
    }
}
