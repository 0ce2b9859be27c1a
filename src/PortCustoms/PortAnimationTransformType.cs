/*
 * Chooses between Position, which is 0, and Rotation, which is 1.
 */
namespace PortCustoms
{
	public enum PortAnimationTransformType
	{
		Position,
		Rotation
	}
}
