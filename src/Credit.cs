using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Credit line for the rolling credits
/// </summary>
public class Credit : MonoBehaviour
{
	//the category title of the credits
	public exSpriteFont title;
	//the person text template
	public exSpriteFont person;
	//the desired line spacing of the credits page
	public float lineSpacing;
	//the instantiated people texts
	private exSpriteFont[] people;
	//the credit data
	private CreditData data;

	//public getter of the credits data
	public CreditData Data
	{
		get
		{
			return data;
		}
		set
		{
			// Lines always holds the title first, followed by one entry per person in data order.
			if (Lines == null)
			{
				Lines = new List<exSpriteFont>();
			}
			else
			{
				Lines.Clear();
			}
			data = value;
			title.text = data.title;
			people = new exSpriteFont[data.people.Length];
			Lines.Add(title);
			title.ForceUpdateMesh(title.meshFilter.sharedMesh);
			for (var i = 0; i < data.people.Length; i++)
			{
				//instantiate the people text templates
				people[i] = Instantiate(this.person);
				people[i].text = data.people[i];
				//make sure the mesh is updated
				title.ForceUpdateMesh(people[i].meshFilter.sharedMesh);
				// Each person is placed below the title by title half-height, plus its own
				// half-height, plus lineSpacing. For example, 0.5 + 0.3 + 0.2 gives 1.0 down.
				people[i].transform.position = title.transform.position
					//set position based on the combined bounds of the title, the lines
					//and the desired padding
				    + (title.GetComponent<Renderer> ().bounds.extents.y
				    + people[i].GetComponent<Renderer>().bounds.extents.y
				    + lineSpacing) * -Vector3.up;
				Lines.Add(people[i]);
			}
		}
	}

	//public getter of the lines
	public List<exSpriteFont> Lines { get; private set; }
	
	//public getter for the full credit bounds
	public Bounds Bounds
	{
		get
		{
			// With no lines this is a zero-size bounds at the origin; otherwise it is the union of
			// all line renderers.
			Bounds bounds = new Bounds();
			if (Lines.Count>0)
			{
				bounds = Lines[0].GetComponent<Renderer>().bounds;
			}
			for (var i = 1; i < Lines.Count; i++)
			{
				bounds.Encapsulate(Lines[i].GetComponent<Renderer>().bounds);
			}
			return bounds;
		}
	}
}
