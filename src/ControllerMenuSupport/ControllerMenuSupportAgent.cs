using System;
using System.Collections;
using UnityEngine;

namespace ControllerMenuSupport
{
	public class ControllerMenuSupportAgent
	{
		private IEnumerator refreshWindowCoroutine;
		private ControllerMenuSupportSettings settings;

		/// <summary>
		/// Static events outlive any instance, so subscribers must remove their own handlers.
		/// </summary>
		public static event Action ButtonActivate;
		public static event Action AllButtonsDeactivate;

		private static ControllerMenuSupportAgent instance;
		/// <summary>
		/// Creates the agent once; later calls keep the existing instance.
		/// </summary>
		public static void Init () {

			if( instance == null) {
				instance = new ControllerMenuSupportAgent ();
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
