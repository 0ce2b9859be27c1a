namespace ParkingGame.GameConfiguration {
	public enum ScoringMode {
		ReversedTime,
		Drift,
		Comfort
	}
}
