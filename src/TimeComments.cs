/*
 * Supplies four rows of time comments to ConditionalText through Texts, and its selector returns
 * group 0 for any time given.
 */
using UnityEngine;

public class TimeComments : ConditionalText {

	public string[][] comments = {
		new string[] { "Superspeedy!", "You racer!", "You smoked it!", "Top time!" },
		new string[] { "Fast driving!", "Have a star!", "Professional!", "Always in time!" },
		new string[] { "Speed up!", "Slowcoach!", "Leisurely!", "Go faster!" },
		new string[] { "Too slow!", "Out of time!", "It's the button\non the right!", "Tea break?" }
	};

	/// <summary>
	/// Returns the comments field itself, so changes made to it show through.
	/// </summary>
	public override string[][] Texts {
		get {
			return comments;
		}
	}

	protected override int ConditionSelector(float time) {
		return 0;
	}
}
