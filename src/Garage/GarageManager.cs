/*
 * Coordinates the garage screen. It wires the next and previous buttons to GarageVehiclesList,
 * hides the scene background while the menu named "Garage" is open, and rebroadcasts each
 * selection change through GarageVehicleChanged, which GarageColorsList and GarageRotation listen
 * to. Full setup waits for ApplicationInitialization because it needs the loaded garage config;
 * once ready, it may lower the lightmap mode on slower devices, raises the static
 * GarageManagerInitialized and announces the current vehicle. Closing the Garage menu writes the
 * shown vehicle type into the config and saves it. Vehicle type changes coming from level settings
 * or from the config move the list to that vehicle.
 */
using UnityEngine;
using Performance;
using Settings;

namespace Garage
{
    public class GarageManager : MonoBehaviour
    {
        /// <summary>
        /// Filled by Instance only, so the first Instance read does the scene search.
        /// </summary>
        private static GarageManager instance;
        public System.Action<GarageVehicle> GarageVehicleChanged;

        public GameObject backgroundGameObject;
        public Button switchCarNextButton;
        public Button switchCarPreviousButton;
        /// <summary>
        /// When false, the list stops at its ends and the arrow button at a reached end is hidden.
        /// </summary>
        public bool cyclicList = true;
        public bool colorPicker;

        public static System.Action GarageManagerInitialized;

        public static GarageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(GarageManager)) as GarageManager;
                }
                return instance;
            }
        }

        #region Public Methods

        public static void OnGarageManagerInitialized()
        {
            if (GarageManagerInitialized != null)
            {
                GarageManagerInitialized();
            }
        }

        #endregion

        void Start()
        {
            InitEvents();
        }

        #region Private Methods

        private void InitEvents()
        {
            switchCarNextButton.ButtonUp += HandleSwitchCarNextButtonPressed;
            switchCarPreviousButton.ButtonDown += HandleSwitchCarPreviousButtonPressed;
            MenuManager.Instance.MenuOpen += HandleMenuOpen;
            MenuManager.Instance.MenuClose += HandleMenuClose;
            // подписываемся на событие изменения типа машинки снаружи
            GameSettings.Instance.levelSettings.VehicleTypeChanged += HandleVehicleTypeChangedOutside;
            // подписываемся на событие изменения текущей машинки в гараже
            GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged += HandleCurrentGarageVehicleChangedOutside;
            // событие основной инициализации - для корректной работы требуется загрузка конфига
            // и если он уже загружен - вызываем метод инициализации сразу
            if(ApplicationInitialization.IsInitialized)
            {
                HandleInitializedEvent();
            }
            else
            {
                ApplicationInitialization.InitializedEvent += HandleInitializedEvent;
            }
        }

        private void HandleInitializedEvent()
        {
            // отписываемся от события основной инициализации, если успели подписаться
            ApplicationInitialization.InitializedEvent -= HandleInitializedEvent;

            // Falls back to a scene object named Backgrounds when none was assigned in the
            // inspector.
            if (backgroundGameObject == null)
            {
                backgroundGameObject = GameObject.Find("Backgrounds");
            }

            // If the garage menu was already open before initialization, its MenuOpen was missed,
            // so it is replayed here to hide the background.
            if (backgroundGameObject != null && MenuManager.Instance.CurrentMenu)
            {
                HandleMenuOpen(MenuManager.Instance.CurrentMenu);
            }

            // On devices rated Medium_Slow or slower, combined directional lightmaps are switched
            // to non-directional.
            if (DevicePerformance.Instance.ClassSlowerEqual(DevicePerformanceClass.Medium_Slow) && LightmapSettings.lightmapsMode == LightmapsMode.CombinedDirectional)
            {
                LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
            }

            // вызывает обработчиков события полной инициализации GarageManager
            OnGarageManagerInitialized();

            // вызываем хост-обработчика - иначе нет корректной инициализации
            OnGarageVehicleChanged(GarageVehiclesList.Instance.CurrentGarageVehicle);
        }

        private void OnDestroy()
        {
            GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged -= HandleCurrentGarageVehicleChangedOutside;

            // These checks cover singletons that may already be gone when this object is
            // destroyed.
            if (GameSettings.Instance != null)
            {
                GameSettings.Instance.levelSettings.VehicleTypeChanged -= HandleVehicleTypeChangedOutside;
            }
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.MenuClose -= HandleMenuClose;
                MenuManager.Instance.MenuOpen -= HandleMenuOpen;
            }
        }

        #endregion

        #region Callbacks

        private void HandleMenuClose(MenuWindow obj)
        {
            // Only a menu whose object name is exactly "Garage" triggers saving; the type
            // assignment may raise CurrentGarageVehicleTypeChanged, which reaches
            // HandleCurrentGarageVehicleChangedOutside before SaveGarageConfig runs.
            if (obj.name == "Garage")
            {
                GarageConfigDataManager.Instance.Config.CurrentVehicleType = GarageVehiclesList.Instance.CurrentGarageVehicle.vehicleType;
                GarageConfigDataManager.Instance.SaveGarageConfig();

                if (MenuManager.Instance != null)
                {
                    // The background is turned back on only when the next menu has opened, through
                    // a one-shot handler that removes itself.
                    MenuManager.Instance.MenuOpened += HandleMenuOpenedAfterClosingGarage;
                }
            }
        }

        private void HandleMenuOpenedAfterClosingGarage(MenuWindow obj)
        {
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.MenuOpened -= HandleMenuOpenedAfterClosingGarage;
            }
            
            if(backgroundGameObject)
            {
                backgroundGameObject.SetActive(true);
            }
        }

        private void HandleMenuOpen(MenuWindow obj)
        {
            if (obj.name == "Garage")
            {
                if (backgroundGameObject)
                {
                    backgroundGameObject.SetActive(false);
                }
            }
        }

        private void HandleSwitchCarNextButtonPressed(Button obj)
        {
            // With cyclicList on, ShowNext is called even on the last vehicle; with it off, a
            // press on the last vehicle does nothing.
            if (cyclicList || !GarageVehiclesList.Instance.IsSelectedLast())
            {
                GarageVehiclesList.Instance.ShowNext();
                OnGarageVehicleChanged(GarageVehiclesList.Instance.CurrentGarageVehicle);
            }
        }

        /// <summary>
        /// Public entry with the same effect as the next button handler, for callers that have no
        /// Button.
        /// </summary>
        public void Handle()
        {
            if (cyclicList || !GarageVehiclesList.Instance.IsSelectedLast())
            {
                GarageVehiclesList.Instance.ShowNext();
                OnGarageVehicleChanged(GarageVehiclesList.Instance.CurrentGarageVehicle);
            }
        }

        private void HandleSwitchCarPreviousButtonPressed(Button obj)
        {
            if (cyclicList || !GarageVehiclesList.Instance.IsSelectedFirst())
            {
                GarageVehiclesList.Instance.ShowPrevious();
                OnGarageVehicleChanged(GarageVehiclesList.Instance.CurrentGarageVehicle);
            }
        }

        private void CheckSwitchCarButtonsVisibility()
        {
            // In cyclic mode the buttons keep whatever visibility they already have.
            if (!cyclicList)
            {
                if (GarageVehiclesList.Instance.IsSelectedFirst())
                {
                    switchCarPreviousButton.gameObject.SetActive(false);                   
                }
                else
                {
                    switchCarPreviousButton.gameObject.SetActive(true);
                }

                if (GarageVehiclesList.Instance.IsSelectedLast())
                {
                    switchCarNextButton.gameObject.SetActive(false);                    
                }
                else
                {
                    switchCarNextButton.gameObject.SetActive(true);                    
                }
            }
        }

        /// <summary>
        /// Runs after each change of the shown vehicle, so button visibility is updated before the
        /// listeners are called.
        /// </summary>
        private void OnGarageVehicleChanged(GarageVehicle garageVehicle)
        {
            CheckSwitchCarButtonsVisibility();

            // вызываем хост-обработчиков события GarageVehicleChanged
            if (GarageVehicleChanged != null)
            {
                GarageVehicleChanged(garageVehicle);
            }
        }

        private void HandleVehicleTypeChangedOutside(VehicleType vehicleType)
        {
            // When the shown vehicle already has this type, no switch and no change event happen.
            if (GarageVehiclesList.Instance.CurrentGarageVehicle.vehicleType != vehicleType)
            {
                if (GarageVehiclesList.Instance.TryShowSpecificVehicle(vehicleType))
                {
                    OnGarageVehicleChanged(GarageVehiclesList.Instance.CurrentGarageVehicle);
                }
                else
                {
                    Debug.LogWarning("GarageManager: VehicleType was changed outside to \"" + vehicleType.ToString() + "\" - which is not present in GarageVehiclesList");
                }
            }
        }

        private void HandleCurrentGarageVehicleChangedOutside(VehicleType vehicleType)
        {
            // This path has no same-type check before TryShowSpecificVehicle, and it passes
            // listeners the vehicle looked up by type.
            if (GarageVehiclesList.Instance.TryShowSpecificVehicle(vehicleType))
            {
                OnGarageVehicleChanged(GarageVehiclesList.Instance.GetGarageVehicleOfVehicleType(vehicleType));
            }
            else
            {
                Debug.LogWarning("GarageManager: VehicleType was changed outside to \"" + vehicleType.ToString() + "\" - which is not present in GarageVehiclesList");
            }
        }

        #endregion
    }
}
