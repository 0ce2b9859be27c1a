/*
 * Holds one leaderboard entry: rank, score, player and leaderboard ids, collection and time span,
 * all fixed by the constructor and exposed through read-only properties.
 */
using UnityEngine;

public class GPScore {


	private int _rank;
	private long _score;
	private string _playerId;
	private string _leaderboardId;
	private GPCollectionType _collection;
	private GPBoardTimeSpan _timeSpan;
	
	public int rank { get {return _rank;}}
	public long score { get {return _score;}}
	public string playerId { get {return _playerId;}}
	public string leaderboardId { get {return _leaderboardId;}}
	public GPCollectionType collection { get {return _collection;}}
	public GPBoardTimeSpan timeSpan { get {return _timeSpan;}}
	
	public GPScore(long vScore, int vRank, GPBoardTimeSpan vTimeSpan, GPCollectionType sCollection, string lid, string pid)
	{
		_score = vScore;
		_rank = vRank;
		_playerId = pid;
		_leaderboardId = lid;
		_timeSpan = vTimeSpan;
		_collection = sCollection;
	}
	
	/// <summary>
	/// The only mutator: it replaces the score, while rank and every other field keep their
	/// constructor values.
	/// </summary>
	public void UpdateScore(long vScore)
	{
		_score = vScore;
	}
}
