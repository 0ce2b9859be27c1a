using System;

// <summary>
// This class is used to represent an quest that can be retrieved from the
// Google Play Games Quest API.
// </summary>
public class GPGQuest{
	/// <summary>
	/// the unique ID for the quest.
	/// </summary>
	public string questId;
	/// <summary>
	/// the name of the displayed quest.
	/// </summary>
	public string name;
	public string questDescription;
	public string iconUrl;
	public string bannerUrl;
	public int state;
	public DateTime startTimestamp;
	public DateTime expirationTimestamp;
	public DateTime acceptedTimestamp;
	public GPGQuestMilestone currentMilestone;

	/// <summary>
	/// Reads the raw int state as the enum; values outside the enum are kept unchecked.
	/// </summary>
	public GPGQuestState stateEnum => (GPGQuestState)state;
}
