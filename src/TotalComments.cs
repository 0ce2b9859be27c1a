using UnityEngine;

public class TotalComments : ConditionalText {

	/// <summary>
	/// One row per star count, from no stars (failed run) to three stars.
	/// </summary>
	public string[][] comments = {
		new string[] { "Try again!", "Not this time!", "Keep practising!" },
		new string[] { "Not bad!", "You made it!", "Good start!" },
		new string[] { "Well done!", "Nice parking!", "Great job!" },
		new string[] { "Perfect!", "Parking master!", "Flawless!" }
	};

	public override string[][] Texts {
		get {
			return comments;
		}
	}

	/// <summary>
	/// A run with no score counts as no stars.
	/// </summary>
	public string GetText(int score, int starCount) {
		return GetText(score > 0 ? starCount : 0);
	}

	protected override int ConditionSelector(float starCount) {
		return Mathf.Clamp((int)starCount, 0, Texts.Length - 1);
	}
}
