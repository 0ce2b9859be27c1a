/*
 * Shows the attached renderer's lightmap index and its four lightmap scale-offset values on a
 * sprite font, refreshing every frame and also in edit mode. Start caches the Renderer, which
 * Update and the RendererScaleOffset property both read. The text's pivot is turned toward the car
 * camera whenever one is set.
 */
using UnityEngine;
using ParkingGame.Cameras;

[ExecuteInEditMode]
public class FontLightmapDebug : MonoBehaviour {

    public exSpriteFont font;
    public Transform fontPivot;

    public Vector4 RendererScaleOffset {
        get {
            return thisRenderer.lightmapScaleOffset;
        }
        set {
            thisRenderer.lightmapScaleOffset = value;
        }
    }

    Renderer thisRenderer;

    void Start()
    {
        thisRenderer = GetComponent<Renderer>();
    }

    void Update() {
        if (font != null)
        {
            font.text = thisRenderer.lightmapIndex + "\noffset:\n" + "x=" + RendererScaleOffset.x + "\ny=" + RendererScaleOffset.y + "\nz=" + RendererScaleOffset.z + "\nw=" + RendererScaleOffset.w;
            font.Commit();

            // The text built above contains line breaks, so multiline is switched on whenever it
            // is found off.
            if (!font.useMultiline)
            {
                font.useMultiline = true;
            }

            if (CameraSettingsManager.Instance.CarCamera)
            {
                fontPivot.transform.LookAt(CameraSettingsManager.Instance.CarCamera.transform);
            }
        }
    }
}
