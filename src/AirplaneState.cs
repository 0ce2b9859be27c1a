/// <summary>
/// Six airplane states, each pairing air, respawn or land with speed up or down.
/// </summary>
public enum AirplaneState {
	inAirSpeedUp,
	inAirSpeedDown,
	onLandRespawnSpeedUp,
	onLandRespawnSpeedDown,
	onLandSpeedUp,
	onLandSpeedDown
}
