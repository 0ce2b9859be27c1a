/*
 * Holds one turn-based match participant's data, exposing the raw status integer as a
 * GPGTurnBasedParticipantStatus and its name, and prints itself as indented JSON.
 */
using UnityEngine;
using Prime31;

public class GPGTurnBasedParticipant
{
    public GPGPlayerInfo player;
    public string participantId;
    public bool isAutoMatchedPlayer;

    public int statusInt;
    /// <summary>
    /// The conversion runs on every read; an integer with no matching member still yields an enum
    /// value holding that number.
    /// </summary>
    public GPGTurnBasedParticipantStatus status {get{ return (GPGTurnBasedParticipantStatus)System.Enum.ToObject( typeof(GPGTurnBasedParticipantStatus), statusInt); }}
    public string statusString {get{ return status.ToString(); }}

    public override string ToString()
    {
        return Json.encode( this ).prettyPrint();
    }
}
