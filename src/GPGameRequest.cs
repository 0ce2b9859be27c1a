/// <summary>
/// Plain data holder for one game request: id, playload string, sender, type, and creation and
/// expiration timestamps as long values.
/// </summary>
public class GPGameRequest {
	public string id;
	public string playload;
	public long expirationTimestamp;
	public long creationTimestamp;
	public string sender;
	public GPGameRequestType type;
}
