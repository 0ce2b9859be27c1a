/*
 * A scene button that starts hidden and appears through the static Show. A touch down on a
 * collider named BreakButton calls FlyScript.BreakAirplane and hides the button again. The static
 * Instance is found by a scene search on first use, and Start then sets it to this object.
 */
using UnityEngine;

public class BreakButton : MonoBehaviour
{
    private static BreakButton instance;

    private ObserverCollider observerCollider;

    public static BreakButton Instance
    {
        get
        {
            // Lazy lookup lets Show or Hide be called before this object's Start has run.
            if (instance == null)
                instance = FindObjectOfType(typeof(BreakButton)) as BreakButton;

            return instance;
        }
    }

    // Use this for initialization
    void Start()
    {
        instance = this;
        observerCollider = GetComponent<ObserverCollider>();
        observerCollider.TouchDown += HandleTouchDown;
        // Hiding comes after subscribing, so the touch handler stays registered while the object
        // is inactive and OnDestroy can remove it.
        hide();
    }

    void HandleTouchDown(ObserverTouch touch)
    {
        if (touch.touchCollider.name == "BreakButton")
        {
            FlyScript.BreakAirplane();
            hide();
        }
    }

    void OnDestroy()
    {
        observerCollider.TouchDown -= HandleTouchDown;
    }


    void show()
    {
        gameObject.SetActive(true);
    }

    void hide()
    {
        gameObject.SetActive(false);
    }

    public static void Show()
    {
        Instance.show();
    }

    public static void Hide()
    {
        Instance.hide();
    }

}
