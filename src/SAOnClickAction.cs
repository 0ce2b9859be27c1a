/*
 * Base for components whose OnClick runs when a DefaultPreviewButton on the same GameObject raises
 * "click". Without such a button nothing registers.
 */
using UnityEngine;
using UnionAssets.FLE;

public abstract class SAOnClickAction : MonoBehaviour
{
    protected abstract void OnClick();

    void Awake()
    {
        DefaultPreviewButton button = GetComponent<DefaultPreviewButton>();
        if (button != null)
        {
            button.addEventListener("click", OnClick);
        }


    }
}
