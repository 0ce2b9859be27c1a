/*
 * Shows an element while a menu whose name appears in menuNames is open and hides it otherwise. It
 * animates through GameObjectAnimation or, when none is found, toggles the GameObject itself.
 * MenuManager's open and close events drive the state, and the initial state is applied once the
 * camera is available. The shown field remembers the last state so that SetState(bool) ignores
 * repeated requests.
 */
using UnityEngine;
using System;

public class ShowElementOnMenu : MonoBehaviour
{
	public string[] menuNames;
	public GameObjectAnimation gameObjectAnimation;
	/// <summary>
	/// When true, popup windows neither show the element on open nor trigger a re-check on close.
	/// </summary>
	public bool ignorePopUpMenus = true;

	private bool shown;

	void Start()
	{
		if( gameObjectAnimation == null )
		{
			gameObjectAnimation = GetComponent<GameObjectAnimation>();
		}

		MenuManager.Instance.MenuOpen += HandleMenuOpen;
		MenuManager.Instance.MenuClose += HandleMenuClose;

        if (PlacementManager.Instance.Cam != null)
        {
            HandleCameraLoaded();
        }
        else
        {
            PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
        }
	}

	void HandleCameraLoaded()
	{		
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		if (MenuManager.Instance.CurrentMenu)
		{
			// The field is set to the opposite of the wanted state so the repeat check in SetState
			// passes: if the current menu is listed, shown becomes false and SetState(true) plays
			// the show animation.
			shown = !Array.Exists(menuNames, x => x.Equals(MenuManager.Instance.CurrentMenu.name));
			SetState(!shown);
		}
		else
		{
			// With no current menu, forcing shown to true makes SetState(false) actually run the
			// hide.
			shown = true;
			SetState(false);
		}
	}

	void OnDestroy()
	{
		MenuManager.Instance.MenuClose -= HandleMenuClose;
		MenuManager.Instance.MenuOpen -= HandleMenuOpen;
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
	}

	void HandleMenuOpen( MenuWindow menuWindow )
	{
		if( !ignorePopUpMenus || menuWindow.windowType == MenuWindowType.NormalWindow )
		{
			SetState( menuWindow );
		}
	}

	void HandleMenuClose( MenuWindow menuWindow )
	{
		if( menuWindow.windowType == MenuWindowType.NormalWindow )
		{
			SetState( false );
		}
		else if( menuWindow.windowType == MenuWindowType.PopupWindow && !ignorePopUpMenus )
		{
			SetState( false );
			// After a popup closes, the state is re-evaluated against the topmost remaining popup
			// or, if none is left, the current normal menu.
			if (MenuManager.Instance.OpenPopups > 0)
			{
				SetState( MenuManager.Instance.CurrentPopupMenu );
			}
			else
			{
				SetState( MenuManager.Instance.CurrentMenu );
			}
		}
	}

	void SetState( MenuWindow openedMenu )
	{
		if( openedMenu == null )
		{
			SetState( false );
		}
		else
		{
			foreach ( string menuName in menuNames )
			{
				if( menuName.Equals( openedMenu.name ) )
				{
					SetState( true );
					return;
				}
			}
			SetState( false );
		}
	}

	void SetState( bool state )
	{
		if( gameObjectAnimation )
		{
			if( shown == state ) return;
			shown = state;

			if( state )
			{
				if( gameObjectAnimation.IsPlaying )
				{
					gameObjectAnimation.Stop();
					// An interrupted animation restarts the other way from the remaining distance:
					// 0.3 into a 1.0 animation passes 0.7.
					gameObjectAnimation.Play( Mathf.Abs(gameObjectAnimation.CurrentTime - gameObjectAnimation.animationTime) );
				}
				else
				{
					gameObjectAnimation.Play();
				}
			}
			else
			{
				if( gameObjectAnimation.IsPlaying )
				{
					gameObjectAnimation.Stop();
					gameObjectAnimation.PlayReverse( Mathf.Abs(gameObjectAnimation.CurrentTime - gameObjectAnimation.animationTime) );
				}
				else
				{
					gameObjectAnimation.PlayReverse();
				}
			}
		}
		else
		{
			gameObject.SetActive( state );
		}
	}
}
