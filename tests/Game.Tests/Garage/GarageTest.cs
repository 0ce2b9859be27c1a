using System;
using System.Reflection;
using UnityEngine;

namespace Game.Tests.Garage
{
	/// <summary>Base of the garage and store tests: the store, garage config and coroutine host start anew, as after a restart.</summary>
	public abstract class GarageTest : Ui.UiTest
	{
		protected GarageTest()
		{
			Restart();
		}

		public override void Dispose()
		{
			base.Dispose();
			Restart();
		}

		/// <summary>What a new run of the program starts with: singletons unset, prefs read back from the file.</summary>
		protected static void Restart()
		{
			SetStatic(typeof(IAP.StoreManager), "instance", null);
			SetStatic(typeof(global::Garage.GarageConfigDataManager), "instance", null);
			SetStatic(typeof(MenuManager), "instance", null);
			SetStatic(typeof(MonoBehaviourSingleton<CoroutineHost>), "m_Instance", null);
			SetStatic(typeof(MonoBehaviourSingleton<CoroutineHost>), "wasInitialized", false);
			PlayerPrefs.Reload();
		}

		static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		}
	}
}
