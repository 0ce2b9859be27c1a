/// <summary>
/// Three flight simulator types: pro and two casual ones.
/// </summary>
public enum FlightSimulatorTypes {
	pro,
	casual1,
	casual2
}
