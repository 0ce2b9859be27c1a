/*
 * Click action that opens the configured URL with Application.OpenURL.
 */
using UnityEngine;

public class SAOpenUrlOnClick : SAOnClickAction
{
    public string url;

    protected override void OnClick()
    {
        Application.OpenURL(url);
    }
}
