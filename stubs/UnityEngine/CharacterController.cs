// Stand-in for the Unity engine: the character controller, a collider shape only.
namespace UnityEngine
{
	public class CharacterController : Collider
	{
	}
}
