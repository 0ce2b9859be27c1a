// Stand-in for the vehicle-physics package: a car setup loader; with no physics to apply a setup to, loading one changes nothing.
using UnityEngine;

public class Setup : MonoBehaviour
{
	public void LoadSetup(string data)
	{
	}
}
