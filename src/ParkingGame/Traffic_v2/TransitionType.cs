/*
 * Shape of a GroupConnection; Line is measured straight, any other value as a quadratic curve.
 */
namespace ParkingGame.Traffic_v2
{
	public enum TransitionType
	{
		Line,
		CurveBezier2,
		CurveBezier3
	}
}
