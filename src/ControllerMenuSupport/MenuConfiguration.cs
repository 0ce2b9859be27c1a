/*
 * Serializable entry naming a menu, its default button and the buttons to skip.
 */
using UnityEngine;

namespace ControllerMenuSupport
{
	[System.Serializable]
	public class MenuConfiguration
	{
		public string menuName;
		public string defaultButtonName;
		public string[] ignoredButtons;
	}
}
