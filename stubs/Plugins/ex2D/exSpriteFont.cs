// Stand-in for the ex2D sprite plugin: a text sprite keeps its text, colours and scale and measures it in fixed-size glyph cells; draws nothing.
using UnityEngine;

public class exSpriteFont : exSpriteBase
{
	const float glyphWidth = 16f;
	const float lineHeight = 32f;

	public string text = "";
	public Color topColor = Color.white;
	public Color botColor = Color.white;
	public Vector2 scale = new Vector2(1f, 1f);
	public bool useMultiline;

	Rect bounding;

	/// <summary>
	/// The text's extent, centred on the sprite, as of the last Commit.
	/// </summary>
	public Rect boundingRect
	{
		get
		{
			return bounding;
		}
	}

	void Awake()
	{
		meshFilter.sharedMesh = new Mesh();
		Commit();
	}

	public void Commit()
	{
		bounding = Measure();
		ForceUpdateMesh(PlaneMesh());
	}

	/// <summary>
	/// Writes this text's extent into mesh.
	/// </summary>
	public void ForceUpdateMesh(Mesh mesh)
	{
		BuildQuad(mesh, Measure());
	}

	/// <summary>
	/// The cell of the character at index in the text; a line break takes no width. Without
	/// multiline the text stays on one line.
	/// </summary>
	public Rect GetCharRect(int index)
	{
		string current = text ?? "";
		Rect all = Measure();
		int line = 0;
		int column = 0;
		for (int i = 0; i < index && i < current.Length; i++)
		{
			if (current[i] == '\n')
			{
				if (useMultiline)
				{
					line++;
					column = 0;
				}
			}
			else
			{
				column++;
			}
		}
		float cellWidth = glyphWidth * scale.x;
		float cellHeight = lineHeight * scale.y;
		bool lineBreak = index >= 0 && index < current.Length && current[index] == '\n';
		return new Rect(all.xMin + column * cellWidth, all.yMax - (line + 1) * cellHeight, lineBreak ? 0f : cellWidth, cellHeight);
	}

	Rect Measure()
	{
		string current = text ?? "";
		string[] lines = useMultiline ? current.Split('\n') : new string[] { current.Replace("\n", "") };
		int longest = 0;
		foreach (string line in lines)
		{
			if (line.Length > longest)
			{
				longest = line.Length;
			}
		}
		float w = longest * glyphWidth * scale.x;
		float h = lines.Length * lineHeight * scale.y;
		return new Rect(offset.x - w * 0.5f, offset.y - h * 0.5f, w, h);
	}
}
