/*
 * Sets this gate's collider to the parent PortScriptAnimations' isPlayingCloseAnimation flag each
 * time an animation ends, so it is solid after closing and passable otherwise. Without that
 * parent, nothing is subscribed.
 */
using UnityEngine;
using PortCustoms;

public class GateColliderSwitcher : MonoBehaviour
{
    Collider myCollider;
    PortScriptAnimations myAnimation;

    void Start()
    {
        myAnimation = GetComponentInParent<PortScriptAnimations>();
        if (myAnimation != null)
        {
            myCollider = GetComponent<Collider>();
            myAnimation.AnimationEnded += HandleAnimationEnded;
        }
    }

    private void HandleAnimationEnded()
    {
        // The flag is read at the moment the end event fires.
        SwitchCollider(myAnimation.isPlayingCloseAnimation);
    }

    void SwitchCollider(bool value)
    {
        myCollider.enabled = value;
    }

    void OnDestroy()
    {
        if(myAnimation != null)
        {
            myAnimation.AnimationEnded -= HandleAnimationEnded;
        }
    }
}
