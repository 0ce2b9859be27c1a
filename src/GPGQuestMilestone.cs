/*
 * Holds one quest milestone's progress data and exposes the raw integer state as
 * GPGQuestMilestoneState through a cast.
 */
using UnityEngine;

public class GPGQuestMilestone {

	public string questMilestoneId;
	public string questId;
	public int state;
	public long currentCount;
	public long targetCount;
	public string rewardData;

	public GPGQuestMilestoneState stateEnum {
		get { return (GPGQuestMilestoneState)state; }
	}
}
