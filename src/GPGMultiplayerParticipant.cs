/*
 * Plain data holder for one multiplayer participant's id, name, image URLs, connection flag and
 * status.
 */
using UnityEngine;

public class GPGMultiplayerParticipant
{
	public string participantId;

	public string displayName;

	public string iconImageUrl;

	public string hiResImageUrl;

	public bool isConnectedToRoom;

	public string status;
}
