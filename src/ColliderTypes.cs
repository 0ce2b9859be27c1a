/// <summary>
/// Two collider kinds: wheels and body.
/// </summary>
public enum ColliderTypes {
	wheels,
	body
}
