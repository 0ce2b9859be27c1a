/*
 * Resizes an exSpriteBorder to span the orthographic camera's view on each selected axis, minus
 * the margin on both sides. If PlacementManager's camera is not ready at Start, it waits for the
 * CameraLoaded event, then unsubscribes and resizes once.
 */
using UnityEngine;

using ParkingGame;

public class StretchBorderToScreen : MonoBehaviour
{
    public bool axisX = true, axisY = true;
    public exSpriteBorder boxCollider;
    public Vector2 margin;

    public bool update = false;

    void Start()
    {
        if (boxCollider == null)
        {
            boxCollider = GetComponent<exSpriteBorder>();
        }

        if (PlacementManager.Instance.Cam != null)
        {
            SetBorderSizeToScreen();
        }
        else
        {
            PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
        }
    }

    void OnDestroy()
    {
        // Unsubscribing here also covers an object destroyed before the camera loads.
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
    }

    void HandleCameraLoaded()
    {
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;

        SetBorderSizeToScreen();
    }

    public void SetBorderSizeToScreen()
    {
        Camera cam = PlacementManager.Instance.Cam;

        float screenWorldWidth = Util.ScreenWorldWidth(cam);
        float screenWorldHeight = cam.orthographicSize * 2f;

        if (axisX)
        {
            // The world size is scaled by 10. For example, a width of 17.78 with margin.x 0.5
            // gives (17.78 - 1) * 10 = 167.8.
            boxCollider.width = (screenWorldWidth - margin.x * 2f) * 10f;
        }

        if (axisY)
        {
            boxCollider.height = (screenWorldHeight - margin.y * 2f) * 10f;
        }
    }
}
