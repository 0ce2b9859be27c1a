/*
 * Holds GPScore entries in three int-keyed dictionaries, one each for all-time, weekly and daily
 * scores, each starting empty.
 */
using System.Collections.Generic;

public class GPScoreCollection
{
	public Dictionary<int, GPScore> AllTimeScores = new Dictionary<int, GPScore>();
	public Dictionary<int, GPScore> WeekScores = new Dictionary<int, GPScore>();
	public Dictionary<int, GPScore> TodayScores = new Dictionary<int, GPScore>();
}
