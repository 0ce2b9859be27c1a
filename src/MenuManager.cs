/*
 * Keeps a registry of menu windows by name and tracks which ones are open, through one lazily
 * created shared instance. Normal windows form a back-stack in menuCycle, with CurrentMenu as the
 * one shown: opening one closes the current one first and moves the new one to the end, and GoBack
 * returns to the entry before it. Popup windows stack separately in openPopups, with
 * CurrentPopupMenu as the newest. RegisterElement adds windows, and the On methods forward state
 * changes to the matching events. When a scene load starts, both stacks and CurrentMenu are
 * cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuManager
{
	private Dictionary<string, MenuWindow> menus;

	private List<MenuWindow> menuCycle;

	private List<MenuWindow> openPopups;

	private static MenuManager instance;

	public static MenuManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new MenuManager();
			}
			return instance;
		}
	}

	public Dictionary<string, MenuWindow> MenuWindows
	{
		get
		{
			return menus;
		}
	}

	/// <summary>
	/// True if any registered window that locks the menu is animating; windows that do not lock the
	/// menu are ignored.
	/// </summary>
	public bool IsAnimating
	{
		get
		{
			bool animating = false;
			foreach (MenuWindow window in menus.Values)
			{
				animating |= window.IsAnimating && window.isLockingMenu;
			}
			return animating;
		}
	}

	public int WindowsInCycle
	{
		get
		{
			if (menuCycle != null)
			{
				return menuCycle.Count;
			}
			return 0;
		}
	}

	public List<MenuWindow> WindowsCycle
	{
		get
		{
			return menuCycle;
		}
	}

	public int OpenPopups
	{
		get
		{
			if (openPopups != null)
			{
				return openPopups.Count;
			}
			return 0;
		}
	}

	public MenuWindow CurrentMenu { get; private set; }

	public MenuWindow CurrentPopupMenu { get; private set; }

	public event Action<MenuWindow> MenuOpen;

	public event Action<MenuWindow> MenuClose;

	public event Action<MenuWindow> MenuOpened;

	public event Action<MenuWindow> MenuClosed;

	public event Action<MenuWindow> MenuRegistered;

	public event Action<MenuWindow> MenuUnRegistered;

	public MenuManager()
	{
		menus = new Dictionary<string, MenuWindow>();
		menuCycle = new List<MenuWindow>();
		openPopups = new List<MenuWindow>();
		// Each MenuManager created subscribes here, so its stacks are reset whenever a scene load
		// starts.
		UnitySceneManager.LoadSceneStarted += HandleLoadSceneStarting;
	}

	private void HandleLoadSceneStarting(string sceneName)
	{
		CurrentMenu = null;
		menuCycle.Clear();
		openPopups.Clear();
	}

	public void RegisterElement(MenuWindow menu)
	{
		// Keyed by name, so a second window with the same name replaces the first; a default
		// window opens immediately, without animation.
		menus[menu.name] = menu;
		if (menu.isDefault)
		{
			OpenMenu(menu, animate: false);
		}
		OnMenuRegistered(menu);
	}

	public void RemoveElement(MenuWindow menu)
	{
		menus.Remove(menu.name);
		menuCycle.Remove(menu);
		openPopups.Remove(menu);
		OnMenuUnRegistered(menu);
	}

	public void OpenMenu(string name)
	{
		OpenMenu(name, animate: true);
	}

	public void OpenMenu(string name, bool animate)
	{
		if (menus.TryGetValue(name, out var value) && value != null)
		{
			OpenMenu(value, animate);
		}
	}

	public void OpenMenu(MenuWindow menu)
	{
		if (menu != null)
		{
			// Goes through the name lookup, so a window not registered under its own name is not
			// opened.
			OpenMenu(menu.name, animate: true);
		}
	}

	public void OpenMenu(MenuWindow menu, bool animate)
	{
		// Windows that are already opening or open are left as they are, so repeated calls neither
		// restart their animation nor reorder the stacks.
		if (menu == null || menu.CurrentMenuState == MenuWindow.MenuState.Opening)
		{
			return;
		}
		if (menu.CurrentMenuState == MenuWindow.MenuState.Open)
		{
			return;
		}
		if (menu.windowType == MenuWindowType.NormalWindow)
		{
			// Only normal windows replace CurrentMenu; the previous one is closed, and its move
			// edge is flipped, before the switch.
			DisableCurrent(animate);
			CurrentMenu = menu;
		}
		else if (menu.windowType == MenuWindowType.PopupWindow)
		{
			CurrentPopupMenu = menu;
		}
		if (animate)
		{
			menu.Open();
		}
		else
		{
			menu.OpenImmediate();
		}
		if (menu.windowType == MenuWindowType.NormalWindow)
		{
			// Reopening a window moves it to the end instead of adding it twice: with cycle [A, B]
			// and B current, opening A closes B and gives [B, A].
			if (!menuCycle.Contains(menu))
			{
				menuCycle.Add(menu);
			}
			else
			{
				menuCycle.Remove(menu);
				menuCycle.Add(menu);
			}
		}
		else if (menu.windowType == MenuWindowType.PopupWindow)
		{
			if (!openPopups.Contains(menu))
			{
				openPopups.Add(menu);
				return;
			}
			openPopups.Remove(menu);
			openPopups.Add(menu);
		}
	}

	public void CloseMenu(string name)
	{
		CloseMenu(name, animate: true);
	}

	public void CloseMenu(string name, bool animate)
	{
		if (menus.TryGetValue(name, out var value) && value != null)
		{
			// Closing the current normal window goes through GoBack, so the previous window in the
			// cycle is reopened.
			if (value == CurrentMenu)
			{
				GoBack(animate);
			}
			else
			{
				CloseMenu(value, animate);
			}
		}
	}

	public void CloseMenu(MenuWindow menu)
	{
		CloseMenu(menu, animate: true);
	}

	public void CloseMenu(MenuWindow menu, bool animate)
	{
		// After a popup is removed, the newest remaining popup becomes current, or null when none
		// are left.
		if (menu.windowType == MenuWindowType.PopupWindow)
		{
			openPopups.Remove(menu);
			if (openPopups.Count == 0)
			{
				CurrentPopupMenu = null;
			}
			else
			{
				CurrentPopupMenu = openPopups[openPopups.Count - 1];
			}
		}
		if (animate)
		{
			menu.Close();
		}
		else
		{
			menu.CloseImmediate();
		}
	}

	private void DisableCurrent()
	{
		DisableCurrent(animate: true);
	}

	private void DisableCurrent(bool animate)
	{
		if (CurrentMenu != null)
		{
			// The closed window stays in menuCycle, so GoBack can still return to it.
			ReverseAnimationEdge(CurrentMenu.gameObjectAnimation);
			CloseMenu(CurrentMenu, animate);
			CurrentMenu = null;
		}
	}

	public MenuWindow GetMenu(string name)
	{
		menus.TryGetValue(name, out var value);
		return value;
	}

	public void GoBack()
	{
		GoBack(animate: true);
	}

	public void GoBack(bool animate)
	{
		// With cycle [A, B, C] and C current, B is taken, C is removed and closed, and B is
		// opened, leaving [A, B] with B current.
		if (menuCycle.Count > 1)
		{
			MenuWindow menuWindow = menuCycle[menuCycle.Count - 2];
			menuCycle.Remove(CurrentMenu);
			if (animate)
			{
				CurrentMenu.Close();
				menuWindow.Open();
			}
			else
			{
				CurrentMenu.CloseImmediate();
				menuWindow.OpenImmediate();
			}
			CurrentMenu = menuWindow;
			ReverseAnimationEdge(menuWindow.gameObjectAnimation);
		}
		else if (CurrentMenu != null)
		{
			// With one window or none in the cycle, the current window is simply closed and
			// nothing replaces it.
			menuCycle.Remove(CurrentMenu);
			CloseMenu(CurrentMenu, animate);
			CurrentMenu = null;
		}
	}

	public void CloseLastPopup()
	{
		if (CurrentPopupMenu != null)
		{
			CloseMenu(CurrentPopupMenu);
		}
	}

	public void ReverseAnimationEdge(GameObjectAnimation gameObjectAnimation)
	{
		if (!(gameObjectAnimation != null))
		{
			return;
		}
		// Only move animations that start outside a screen edge change: their edge becomes the
		// opposite one given by PlacementManager, so flipping twice restores it.
		AnimationData dataOfType = gameObjectAnimation.GetDataOfType(AnimationData.AnimationType.Move);
		if (dataOfType != null && dataOfType.positionFromType == AnimationData.PositionType.ScreenEdgeOutside)
		{
			dataOfType.positionFromEdge = PlacementManager.Instance.GetOppositeEdge(dataOfType.positionFromEdge);
		}
	}

	public void OnMenuOpen(MenuWindow menu)
	{
		if (this.MenuOpen != null)
		{
			this.MenuOpen(menu);
		}
	}

	public void OnMenuClose(MenuWindow menu)
	{
		if (this.MenuClose != null)
		{
			this.MenuClose(menu);
		}
	}

	public void OnMenuOpened(MenuWindow menu)
	{
		if (menu.windowType == MenuWindowType.PopupWindow)
		{
			// A popup that finishes opening becomes CurrentPopupMenu, even if another popup was
			// set as current in the meantime.
			CurrentPopupMenu = menu;
		}
		if (this.MenuOpened != null)
		{
			this.MenuOpened(menu);
		}
	}

	public void OnMenuClosed(MenuWindow menu)
	{
		if (this.MenuClosed != null)
		{
			this.MenuClosed(menu);
		}
	}

	public void OnMenuRegistered(MenuWindow menu)
	{
		if (this.MenuRegistered != null)
		{
			this.MenuRegistered(menu);
		}
	}

	public void OnMenuUnRegistered(MenuWindow menu)
	{
		if (this.MenuUnRegistered != null)
		{
			this.MenuUnRegistered(menu);
		}
	}
}
