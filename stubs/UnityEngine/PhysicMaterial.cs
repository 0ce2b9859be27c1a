// Stand-in for the Unity engine: the physic material, referenced by the game's surface settings.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
	}
}
