using Performance;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menedżer do wyłączania elementów gry w zależności od urządzenia na którym jest uruchomiona
/// </summary>
public abstract class ChangeParametersOnTargetPerformanceBaseClass : MonoBehaviour
{
    /// <summary>
    /// Właściwości klas urządzeń z plików Xml
    /// </summary>
    protected DisabledFunctionalityParams localParameters;

    public PerformanceFunctionality functionality;


    protected abstract bool SetParameters(Dictionary<string, string> parameters);

    protected abstract void InitFunctionalityParams(PerformanceFunctionality func);

    protected virtual void Awake()
    {
        DevicePerformance.Instance.PerformanceInitialized += HandlePerformanceInitializedEvent; // Event z informacją o zakończeniu odczytu parametrów
        DevicePerformance.Instance.PerformanceClassChanged += HandlePerformanceClassChanged; // Event z informacją o zmianie klasy

        // With an additive scene load, initialization may already have finished and its event
        // already fired, so the parameters are applied here right away.
        if (DevicePerformance.Instance.IsInitialized) // W przypadku loadSceneAdditive scena może zostać załadowana po odczytaniu i przetworzeniu parametrów wydajnościowych
        {
            ChangeParameters(functionality);
        }
    }

    protected virtual void OnDestroy()
    {
        // Unsubscribe so the DevicePerformance singleton stops calling into this destroyed
        // component.
        DevicePerformance.Instance.PerformanceInitialized -= HandlePerformanceInitializedEvent;
        DevicePerformance.Instance.PerformanceClassChanged -= HandlePerformanceClassChanged;
    }

    protected virtual void HandlePerformanceClassChanged()
    {
        ChangeParameters(functionality);
    }

    /// <summary>
    /// Inicjalizacja klasy DevicePerformance zakoczona, można inicjalizować właściwości
    /// </summary>
    private void HandlePerformanceInitializedEvent()
    {
        ChangeParameters(functionality);
    }

    /// <summary>
    /// Device-specific parameters always win over class parameters. Remote settings are used when
    /// they define the device or class; otherwise the local XML data is used. If SetParameters
    /// returns false, the class parameters are applied.
    /// </summary>
    private void ChangeParameters(PerformanceFunctionality func)
    {
        // This must fill localParameters, because it is read below whenever the remote settings do
        // not cover the device or class.
        InitFunctionalityParams(func);

        // Propertises of single devices always are prior to properties of classes
        bool singleDeviceParamsFound = false;

        DisabledFunctionalityParams settings = DevicePerformance.Instance.GetRemoteSettings(func);

        DisabledDeviceParam deviceParams = settings != null && settings.DevicesDefined ? settings.GetParamsForCurrentDevice() : localParameters.GetParamsForCurrentDevice(); // local xml performance data file

        if (deviceParams != null)
        {
            singleDeviceParamsFound = SetParameters(deviceParams.parameters);
        }

        if (!singleDeviceParamsFound)
        {
            DisabledClassParam paramsClass = settings != null && settings.ClassDefined ? DevicePerformance.Instance.GetValueForCurrentClass(settings) : DevicePerformance.Instance.GetValueForCurrentClass(localParameters);

            if (paramsClass != null)
            {
                SetParameters(paramsClass.parameters);
            }
        }
    }
}
