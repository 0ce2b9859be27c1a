/// <summary>
/// Holds only the identifier string of an invite.
/// </summary>
public class GP_RTM_Invite
{
	public string id;
}
