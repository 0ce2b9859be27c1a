/*
 * Polls the active input device every frame. A Command press opens the configured menu when no
 * menu is open, and otherwise makes the menu manager go back.
 */
using UnityEngine;

/// <summary>
/// Handles bypass of Escape button press in Unity InputManager
/// </summary>
public class ControllerMenuButtonWrapper : ControllerButtonWrapper
{
    public string menuName = "PauseMenu";

    private void Update()
    {
        if (InputManagement.InputManager.ActiveDevice != null && InputManagement.InputManager.ActiveDevice.CommandWasPressed)
        {
            if (MenuManager.Instance.CurrentMenu == null)
            {
                MenuManager.Instance.OpenMenu(menuName);
            }
            else
            {
                MenuManager.Instance.GoBack();
            }
        }
    }
}
