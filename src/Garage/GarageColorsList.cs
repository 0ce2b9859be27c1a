/*
 * Builds a color palette from this object's children, each holding a GarageColor, and keeps it in
 * step with the current garage vehicle's color. Awake indexes the children by sibling order and
 * listens to each button. A press moves the indicator animation to that child, writes the index
 * into the current vehicle's CurrentColorID and raises GarageVehicleColorChanged. Start either
 * subscribes to GarageManager's vehicle change and applies the current vehicle's stored color, or,
 * when the manager has no color picker, hides the indicator and the palette.
 */
using UnityEngine;

namespace Garage
{
    public class GarageColorsList : MonoBehaviour
    {
        private static GarageColorsList instance;

        public static GarageColorsList Instance
        {
            get
            {
                if (instance == null)
                {
                    // The result is cached once found; while no instance is in the scene,
                    // FindObjectOfType gives null and the search repeats on each read.
                    instance = FindObjectOfType(typeof(GarageColorsList)) as GarageColorsList;
                }
                return instance;
            }
        }

        public GameObjectAnimation currentColorIndicatorAnimation;
        public System.Action<int> GarageVehicleColorChanged;

        GarageColor[] garageColors;

        public Color GetColor(int id)
        {
            // id is the child index assigned in Awake; there is no range check, so an id outside
            // 0..childCount-1 throws.
            return garageColors[id].ColorValue;
        }

        void Awake()
        {
            // Every child must carry a GarageColor; a child without one leaves a null entry, and
            // Init on it throws.
            garageColors = new GarageColor[transform.childCount];
            for (int i = 0; i < garageColors.Length; ++i)
            {
                garageColors[i] = transform.GetChild(i).GetComponent<GarageColor>();
                garageColors[i].Init(i);
                garageColors[i].GarageColorButtonPressed += HandleGarageColorButtonPressed;
            }
        }

        void Start()
        {
            InitParams();
        }

        #region Private Methods

        private void InitParams()
        {
            if (GarageManager.Instance.colorPicker)
            {
                GarageManager.Instance.GarageVehicleChanged += HandleGarageVehicleChange;
                // Going through the button handler gives the indicator, the stored id and the
                // listeners the vehicle's saved color at startup.
                HandleGarageColorButtonPressed(GarageVehiclesList.Instance.CurrentGarageVehicle.CurrentColorID);
            }
            else
            {
                currentColorIndicatorAnimation.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (GarageManager.Instance != null)
            {
                GarageManager.Instance.GarageVehicleChanged -= HandleGarageVehicleChange;
            }

            for (int i = 0; i < garageColors.Length; ++i)
            {
                if (garageColors[i] != null)
                {
                    garageColors[i].GarageColorButtonPressed -= HandleGarageColorButtonPressed;
                }
            }
        }

        #endregion

        #region Callbacks

        private void HandleGarageVehicleChange(GarageVehicle garageVehicle)
        {
            // Slot 0 stands for the shown vehicle's own default color, so it is rewritten on each
            // change; GarageVehicle also paints defaultColor for id 0.
            garageColors[0].ColorValue = garageVehicle.defaultColor;
            MoveCurrentColorIndicator(garageVehicle.CurrentColorID);
        }

        private void HandleGarageColorButtonPressed(int id)
        {
            MoveCurrentColorIndicator(id);
            GarageVehiclesList.Instance.CurrentGarageVehicle.CurrentColorID = id;
            OnGarageVehicleColorChanged(id);
        }

        #endregion
        private void OnGarageVehicleColorChanged(int id)
        {
            if (GarageVehicleColorChanged != null)
            {
                GarageVehicleColorChanged(id);
            }
        }

        private void MoveCurrentColorIndicator(int id)
        {
            currentColorIndicatorAnimation.Stop();
            currentColorIndicatorAnimation.animationData[(int)AnimationData.AnimationType.Move].positionFrom = currentColorIndicatorAnimation.transform.localPosition;
            Vector3 finalPosition = garageColors[id].transform.localPosition;
            // Only x and y come from the chosen swatch; the indicator keeps its own depth.
            finalPosition.z = currentColorIndicatorAnimation.transform.localPosition.z;
            currentColorIndicatorAnimation.animationData[(int)AnimationData.AnimationType.Move].positionTo = finalPosition;
            currentColorIndicatorAnimation.Play();

        }
    }
}
