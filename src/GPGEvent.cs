using UnityEngine;

public class GPGEvent
{
	//An event defines a particular occurance in a game. Your game code increments an event's
	//count record. Because the count increases over time, events are a convenient way to track
	//information that needs to accumulate. For example, you might create events to track the number
	//of times something happens in a game, such as the number of times a player is defeated by a
	//particular enemy, or the total distance traveled by all your players over their lifetime.

	public string eventDescription;// event Description
	public string name;            // event friendly name
	public string eventId;         // event identifier
	/// <summary>
	/// Held as long because event counts only accumulate, such as lifetime distance, and can
	/// outgrow int range.
	/// </summary>
	public long count;             // event count tracked by the quest system.
	public string imageUrl;        // event image url
	public bool visible;           // true if event is visible, false otherwise
}
