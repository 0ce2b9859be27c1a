// Stand-in for the vehicle-physics package: a car setup loader; with no physics to apply a setup to, it only records the
// setup text it was handed (on LoadedSetups), in order.
using System.Collections.Generic;
using UnityEngine;

public class Setup : MonoBehaviour
{
	public static readonly List<string> LoadedSetups = new List<string>();

	public void LoadSetup(string data)
	{
		LoadedSetups.Add(data);
	}
}
