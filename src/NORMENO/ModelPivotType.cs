/*
 * Four model pivots: left and right aileron, rudder and stabilator.
 */
namespace NORMENO
{
	public enum ModelPivotType {
		PivotLAileron,
		PivotRAileron,
		PivotRudder,
		PivotStabilator
	}
}
