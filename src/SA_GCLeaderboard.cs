/*
 * Exposes a leaderboard's id, name, display text, score format and image URL as get-only
 * properties, each returning its private backing field.
 */
using UnityEngine;


public class SA_GCLeaderboard
{


	private string _name;
	private string _id;
	private string _displayText;
	private string _scoreFormat;
	private string _imageUrl;



	public string Id {
		get {
			return _id;
		}
	}


	public string Name {
		get {
			return _name;
		}
	}

	public string DisplayText {
		get {
			return _displayText;
		}
	}

	public string ScoreFormat {
		get {
			return _scoreFormat;
		}
	}


	public string ImageUrl {
		get {
			return _imageUrl;
		}
	}




}
