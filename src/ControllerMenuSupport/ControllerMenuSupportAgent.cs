/*
 * Places the highlight on a configured default button whenever a menu opens. Each opening starts a
 * coroutine on CoroutineHost that, one frame later, looks up the window's configuration by name,
 * finds the default button by child path and moves the ButtonHighlightController to that button's
 * collider bounds. Success raises ButtonActivate; a missing configuration, button or highlight
 * raises AllButtonsDeactivate, which the highlight answers by hiding.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ControllerMenuSupport
{
	public class ControllerMenuSupportAgent
	{
		private IEnumerator refreshWindowCoroutine;
		private ControllerMenuSupportSettings settings;

		public static event Action ButtonActivate;
		public static event Action AllButtonsDeactivate;

		private static ControllerMenuSupportAgent instance;
		/// <summary>
		/// Repeated calls keep the first agent, so settings load and the MenuOpened subscription
		/// happen only once.
		/// </summary>
		public static void Init () {

			if( instance == null) {
				instance = new ControllerMenuSupportAgent ();
			}

		}

		private ControllerMenuSupportAgent()
		{
			settings = ControllerMenuSupportSettings.LoadSettings();
			MenuManager.Instance.MenuOpened += HandleMenuOpened;
		}

		private void HandleMenuOpened(MenuWindow menuWindow)
		{
			refreshWindowCoroutine = RefreshWindow(menuWindow);
			CoroutineHost.HostCoroutine(refreshWindowCoroutine);
		}

		private IEnumerator RefreshWindow(MenuWindow menuWindow)
		{
			yield return null;
			MenuConfiguration configuration = Array.Find(settings.menuConfigurations, c => c.menuName == menuWindow.name);
			Transform button = configuration != null ? menuWindow.transform.Find(configuration.defaultButtonName) : null;
			ButtonHighlightController highlight = UnityEngine.Object.FindObjectOfType<ButtonHighlightController>();
			if (button != null && highlight != null)
			{
				highlight.UpdateHighlight(button.GetComponent<Collider>().bounds);
				OnButtonActivate();
			}
			else
			{
				OnAllButtonsDeactivate();
			}
		}

		private static void OnButtonActivate()
		{
			if (ButtonActivate != null)
			{
				ButtonActivate();
			}
		}

		private static void OnAllButtonsDeactivate()
		{
			if (AllButtonsDeactivate != null)
			{
				AllButtonsDeactivate();
			}
		}
	}
}
