/// <summary>
/// Two kinds: ENEMY is 0 and TARGET is 1.
/// </summary>
public enum Radar3DObjectType {
	ENEMY,
	TARGET
}
