/*
 * Tracks named menu windows and a history list of opened menus whose last entry is the current
 * menu. Opening with overrideCurrent closes the current menu and moves the new one to the end of
 * the history, and GoBack removes the current entry and reopens the previous one. Closing the
 * current menu by name goes through GoBack, which keeps CurrentMenu and the history in step.
 * Windows raise the four lifecycle events through the public OnMenu methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuManagerPMGUI {
    private Dictionary<string, MenuWindowPMGUI> menus;
    /// <summary>
    /// Open history whose last element matches CurrentMenu after OpenMenu or GoBack; menus closed
    /// by DisableCurrent stay in the list.
    /// </summary>
    private List<MenuWindowPMGUI> menuCycle;

    public event Action<MenuWindowPMGUI> MenuOpen;
    public event Action<MenuWindowPMGUI> MenuClose;
    public event Action<MenuWindowPMGUI> MenuOpened;
    public event Action<MenuWindowPMGUI> MenuClosed;

    #region Singleton
    private static MenuManagerPMGUI instance;
    /// <summary>
    /// Created lazily on first access as a plain object with no scene component.
    /// </summary>
    public static MenuManagerPMGUI Instance {
        get {
            if(instance == null) {
                instance = new MenuManagerPMGUI();
            }
            return instance;
        }
    }
    #endregion

    public MenuWindowPMGUI CurrentMenu { get; private set; }
    /// <summary>
    /// True when at least one registered menu is animating and has isLockingMenu set; false when no
    /// menus are registered.
    /// </summary>
    public Boolean IsAnimating {
        get {
            Boolean result = false;
            foreach (MenuWindowPMGUI menu in menus.Values) {
                result |= menu.IsAnimating && menu.isLockingMenu;
            }
            return result;
        }
    }

    public int WindowsInCycle { get { if(menuCycle != null) return menuCycle.Count; return 0; } }

    public MenuManagerPMGUI() {
        menus = new Dictionary<string, MenuWindowPMGUI>();
        menuCycle = new List<MenuWindowPMGUI>();
    }

    public void RegisterElement(MenuWindowPMGUI menu) {
        // A window whose name is already registered replaces the earlier entry.
        menus[menu.name] = menu;

        if(menu.isDefault) {
            // Default menus open at once, without animation, and become current.
            OpenMenu(menu, false, true);
        } else {
            menu.ResetPlacementDisabled();
        }
    }

    public void RemoveElement(MenuWindowPMGUI menu) {
        menus.Remove(menu.name);
        menuCycle.Remove(menu);
    }

    public void OpenMenu(string name) {
        OpenMenu(name, true);
    }

    public void OpenMenu(string name, Boolean animate) {
        OpenMenu(name, animate, true);
    }

    public void OpenMenu(string name, Boolean animate, Boolean overrideCurrent) {
        MenuWindowPMGUI menu;
        if (menus.TryGetValue(name, out menu) && menu != null) {
            OpenMenu(menu, animate, overrideCurrent);
        }
    }

    public void OpenMenu(MenuWindowPMGUI menu, Boolean animate, Boolean overrideCurrent) {
        // Menus that are already opening or open are ignored, which leaves the history and
        // CurrentMenu unchanged.
        if(menu == null || menu.CurrentMenuState == MenuWindowPMGUI.MenuState.Opening || menu.CurrentMenuState == MenuWindowPMGUI.MenuState.Open) {
            return;
        }
        if(overrideCurrent) {
            DisableCurrent(animate);
            CurrentMenu = menu;
            // Example: with history [A,B,C] and C current, opening A closes C and moves A to the
            // end, giving [B,C,A].
            if (!menuCycle.Contains(menu)) {
                menuCycle.Add(menu);
            } else {
				menuCycle.Remove(menu);
				menuCycle.Add(menu);
			}
        }
        if(animate) {
            menu.Open();
        } else {
            menu.OpenImmediate();
        }
    }

    public void CloseMenu(string name) {
        CloseMenu(name, true);
    }

    public void CloseMenu(string name, Boolean animate) {
        MenuWindowPMGUI menu;
        if (menus.TryGetValue(name, out menu) && menu != null) {
            if(CurrentMenu == menu) {
                GoBack(animate);
            } else {
                CloseMenu(menu, animate);
            }
        }
    }

    public void CloseMenu(MenuWindowPMGUI menu, Boolean animate) {
        if(animate) {
            menu.Close();
        } else {
            menu.CloseImmediate();
        }
    }

    private void DisableCurrent() {
        DisableCurrent(true);
    }

    private void DisableCurrent(Boolean animate) {
        if(CurrentMenu != null) {
            // The outgoing menu's move edge is flipped before it closes; GoBack flips the edge of
            // the menu it makes current.
            ReverseAnimationEdge(CurrentMenu.gameObjectAnimation);
            CloseMenu(CurrentMenu, animate);
            CurrentMenu = null;
        }
    }

    public MenuWindowPMGUI GetMenu(string name) {
        MenuWindowPMGUI result;
        menus.TryGetValue(name, out result);
        return result;
    }

    public void GoBack() {
        GoBack(true);
    }

    public void GoBack(Boolean animate) {
        // Example: with [A,B] and B current, B is removed and A reopens; with a single entry, that
        // menu is closed and removed, leaving no current menu.
        if(menuCycle.Count > 1) {
            menuCycle.Remove(CurrentMenu);
            MenuWindowPMGUI menu = menuCycle[menuCycle.Count - 1];
            if (animate) {
                CurrentMenu.Close();
                menu.Open();
            } else {
                CurrentMenu.CloseImmediate();
                menu.OpenImmediate();
            }

            CurrentMenu = menu;
            ReverseAnimationEdge(menu.gameObjectAnimation);
        } else if (CurrentMenu != null) {

            menuCycle.Remove(CurrentMenu);
            CloseMenu(CurrentMenu, animate);
            CurrentMenu = null;
        }
    }

    public void ReverseAnimationEdge(GameObjectAnimationPMGUI gameObjectAnimation) {
        if(gameObjectAnimation != null) {
            AnimationDataPMGUI animationData = gameObjectAnimation.GetDataOfType(AnimationDataPMGUI.AnimationType.Move);
            if (animationData != null && animationData.positionFromType == AnimationDataPMGUI.PositionType.ScreenEdgeOutside) {
                // The edge is changed in place on the stored animation data, so each call toggles
                // it and a second call restores the original edge.
                animationData.positionFromEdge = PlacementManagerPMGUI.Instance.GetOppositeEdge(animationData.positionFromEdge);
            }
        }
    }

    /// <summary>
    /// Each of these raisers does nothing when no handler is subscribed.
    /// </summary>
    public void OnMenuOpen(MenuWindowPMGUI menu) {
        if(MenuOpen != null) {
            MenuOpen(menu);
        }
    }

    public void OnMenuClose(MenuWindowPMGUI menu) {
        if(MenuClose != null) {
            MenuClose(menu);
        }
    }

    public void OnMenuOpened(MenuWindowPMGUI menu) {
        if(MenuOpened != null) {
            MenuOpened(menu);
        }
    }

    public void OnMenuClosed(MenuWindowPMGUI menu) {
        if(MenuClosed != null) {
            MenuClosed(menu);
        }
    }
}
