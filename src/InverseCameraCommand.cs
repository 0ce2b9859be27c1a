/*
 * A button command that, on release, flips every InvertCamera found, raises the static OnInvert
 * event and toggles PlayerInput's ReverseSteering, so the view and the steering are mirrored
 * together.
 */
using UnityEngine;

public class InverseCameraCommand : ButtonCommand
{
    private InvertCamera[] _camerasToInvert;
    public delegate void InvertAction();
    public static event InvertAction OnInvert;

    protected override void Awake()
    {
        base.Awake();
        
            // FindObjectsOfTypeAll also returns inactive objects, so disabled cameras are inverted
            // too.
            _camerasToInvert = Resources.FindObjectsOfTypeAll(typeof(InvertCamera)) as InvertCamera[];
            if(_camerasToInvert.Length == 0) 
            {
                Debug.LogError("Any Camera don't have InvertCamera script");
            }
        
        
    }

    protected override void HandleButtonUp(Button button) 
    {
        for (int i = 0; i < _camerasToInvert.Length; i++)
        {
            _camerasToInvert[i].Invert();
        }
         
        
        if (OnInvert != null)
            OnInvert();

        PlayerInput.Instance.ReverseSteering = !PlayerInput.Instance.ReverseSteering;
    }
}
