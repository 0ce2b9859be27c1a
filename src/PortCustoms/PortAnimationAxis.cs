/*
 * One of the three axes: X is 0, Y 1, Z 2.
 */
namespace PortCustoms
{
	public enum PortAnimationAxis
	{
		X,
		Y,
		Z
	}
}
