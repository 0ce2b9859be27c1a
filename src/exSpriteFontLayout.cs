/*
 * Wraps exSpriteFont text into rows no wider than MaxWidth by measuring each committed character's
 * rect. It also reports a uniform scale that shrinks the text when there are more rows than
 * maxRows.
 */
using UnityEngine;
using System.Collections.Generic;


/* This class must be added to a prefab with attached exSpriteFont.cs,
 * all exSpriteFont objects made with this prefab will have multirow text layout
 */
public class exSpriteFontLayout : MonoBehaviour 
{
	public exSpriteFont SpriteFont;
	public float MaxWidth = 400;
	public float MaxHeight = 150;
	public float initialScale;
	public int maxRows;
	int rows;

	public int Rows
	{
		get => rows;
	}


	public string text
	{
		get
		{
			return SpriteFont.text;
		}
		set
		{
			SetText(value);
		}
	}

	void Start()
	{
		if (SpriteFont == null)
			SpriteFont = GetComponent<exSpriteFont>();

		if (!SpriteFont.useMultiline)
			SpriteFont.useMultiline = true;

		initialScale = SpriteFont.scale.x;
	}

	public void SetText(string aText)
	{
		SetText(aText, false);
	}

	public void SetText(string aText, bool changeScale)
	{
		// The plain text is committed first so that GetCharRect can measure each character by its
		// index.
		SpriteFont.text = aText;
		SpriteFont.Commit();

		float curWidth = 0;
		int charIdx = 0;
		string result = string.Empty;
		// Splitting on single spaces means that consecutive spaces produce empty words, each of
		// which is still measured as one space.
		string[] words = aText.Split(new char[] { ' ' });
		List<string> rowList = new List<string>();

		for(int i = 0; i < words.Length; i++) 
		{
			var w = words[i];

			var wordWidth = 0f;
			if (i < words.Length - 1)
			{
				w += " ";
			}

			foreach (var l in w)
			{
				wordWidth += SpriteFont.GetCharRect(charIdx).width;
				charIdx++;
			}
			// A word that would overflow starts a new row, and a single word wider than MaxWidth
			// still gets a row of its own; if the first word overflows, the first row is left
			// empty.
			if (curWidth + wordWidth > MaxWidth) 
			{
				rowList.Add (result);
				result = string.Empty;
				curWidth = 0;
			}
			result += w;
			curWidth += wordWidth;

			if (i == words.Length - 1)
				rowList.Add(result);
		}

		rows = rowList.Count;
		var concatMessage = string.Empty;
		for (int i = 0; i < rowList.Count; i++)
		{
			var row = i != rowList.Count - 1 ? rowList[i] + "\n" : rowList[i];
			concatMessage += row;
		}

		SpriteFont.text = concatMessage;
		SpriteFont.Commit();
	}

	public Vector2 SetFontScale ()
	{
		if (rows > maxRows)
		{
			// With initialScale 1, maxRows 2 and 4 rows, the scale is 0.5.
			var scale = initialScale * maxRows / rows;
			return new Vector2(scale, scale);
		}
		return new Vector2(initialScale, initialScale);
	}
}
