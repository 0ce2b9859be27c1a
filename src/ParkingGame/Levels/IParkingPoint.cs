namespace ParkingGame.Levels
{
	/// <summary>
	/// A place the vehicle must be parked in: how well it is parked (0..1) and how well it has to be.
	/// </summary>
	public interface IParkingPoint
	{
		bool IsInFinishZone { get; }
		float ParkingPrecision { get; }
		float RequiredPrecision { get; }
	}
}
