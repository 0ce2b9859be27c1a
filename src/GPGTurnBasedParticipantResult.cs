/*
 * Holds one participant's outcome in a turn-based match: an id, a result status stored as its int
 * value, and a placing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPGTurnBasedParticipantResult
{
	public string participantId;

	public int result;

	public int placing;

	/// <summary>
	/// placing keeps its default of 0.
	/// </summary>
	public GPGTurnBasedParticipantResult(string participantId, GPGTurnBasedParticipantResultStatus result)
	{
		this.participantId = participantId;
		this.result = (int)result;
	}

	/// <summary>
	/// result keeps its default of 0.
	/// </summary>
	public GPGTurnBasedParticipantResult(string participantId, int placing)
	{
		this.participantId = participantId;
		this.placing = placing;
	}

	public GPGTurnBasedParticipantResult(string participantId,
		GPGTurnBasedParticipantResultStatus result,
		int placing)
	{
		this.participantId = participantId;
		this.result = (int)result;
		this.placing = placing;
	}
}
