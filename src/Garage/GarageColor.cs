/*
 * The swatch does nothing until Init runs. Init falls back to a Button and Renderer on the same
 * object when none is assigned, subscribes to the button, and paints the stored colour. After
 * that, setting ColorValue repaints at once.
 */
using UnityEngine;

namespace Garage
{
    /// <summary>
    /// One colour swatch of GarageColorsList: it shows its colour and reports its ID when its
    /// button is released.
    /// </summary>
    public class GarageColor : MonoBehaviour
    {
        public Color color = Color.white;
        public Button button;
        public Renderer swatchRenderer;

        public event System.Action<int> GarageColorButtonPressed;

        private int id;

        public Color ColorValue
        {
            get { return color; }
            set
            {
                color = value;
                ApplyColor();
            }
        }

        public void Init(int id)
        {
            this.id = id;

            if (button == null)
            {
                button = GetComponent<Button>();
            }
            if (swatchRenderer == null)
            {
                swatchRenderer = GetComponent<Renderer>();
            }

            if (button != null)
            {
                // Unsubscribing first stops a repeated Init from adding the handler twice, which
                // would raise the event twice for each release.
                button.ButtonUp -= HandleButtonUp;
                button.ButtonUp += HandleButtonUp;
            }
            ApplyColor();
        }

        private void OnDestroy()
        {
            if (button != null)
            {
                button.ButtonUp -= HandleButtonUp;
            }
        }

        private void ApplyColor()
        {
            if (swatchRenderer != null)
            {
                // Accessing material gives this renderer its own material instance, so other
                // swatches that share the asset keep their own colours.
                swatchRenderer.material.color = color;
            }
        }

        private void HandleButtonUp(Button obj)
        {
            if (GarageColorButtonPressed != null)
            {
                GarageColorButtonPressed(id);
            }
        }
    }
}
