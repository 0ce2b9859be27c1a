/// <summary>
/// Holds an inviting participant and a match; ToString returns them as pretty-printed JSON.
/// </summary>
public class GPGTurnBasedInvitation
{	
	public GPGTurnBasedParticipant invitingParticipant;
	public GPGTurnBasedMatch match;

	public override string ToString()
	{
		return Prime31.JsonFormatter.prettyPrint( Prime31.Json.encode( this ) );
	}
}
