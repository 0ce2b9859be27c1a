/*
 * Scrolls a set of credit text lines upward while the Credits menu window is open, and fades each
 * line near the top and bottom edges of a visible rectangle. Opening the window named Credits
 * resets and starts the roll, and closing any menu window stops and resets it. While playing, each
 * Update moves the parent and recolors every line. The roll stops itself once the last line has
 * left the top.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ParkingGame;
using ParkingGame.Cameras;

public class Credits : MonoBehaviour
{
	/// <summary>
	/// InitCredits sorts these from highest to lowest world y, so the last entry is the bottom
	/// line, and its exit ends the roll.
	/// </summary>
	private List<exSpriteFont> lines = new List<exSpriteFont>();
	public float creditsSpeed = 10f;
	public Transform parent;
	public float hidingDistance;
	public Vector2 visibleArea;
	private Bounds bounds;
	private bool isPlaying = false;

	void Start()
	{
		MenuManager.Instance.MenuOpened += HandleMenuManagerInstanceMenuOpened;
		MenuManager.Instance.MenuClosed += HandleMenuManagerInstanceMenuClosed;
		InitCredits();
		ResetPosition();
		UpdateCreditsColor();
	}

	void OnDestroy()
	{
		MenuManager.Instance.MenuOpened -= HandleMenuManagerInstanceMenuOpened;
		MenuManager.Instance.MenuClosed -= HandleMenuManagerInstanceMenuClosed;
	}

	private void HandleMenuManagerInstanceMenuClosed(MenuWindow menuWindow)
	{
		StopCredits();
		ResetPosition();
		UpdateCreditsColor();
	}

	private void InitCredits()
	{
		lines = GetComponentsInChildren<exSpriteFont>().ToList();
		lines = lines.OrderBy(x => -x.transform.position.y).ToList();
	}

	private void HandleMenuManagerInstanceMenuOpened (MenuWindow menuWindow)
	{
		if (menuWindow.name == "Credits")
		{
			StartCredits();
		}
	}

	private void StartCredits()
	{
		Debug.Log("STARTING CREDITS ROLL");
		ResetPosition();
		isPlaying = true;
	}
	private void ResetPosition()
	{
		if (gameObject && parent != null)
		{
			// Places the parent half the visible height below its origin, zeroing local x and
			// keeping z; with visibleArea.y 20 the parent starts at local y -10.
			Vector3 position = - Vector3.up * visibleArea.y / 2f;
			position.z = parent.transform.localPosition.z;
			parent.transform.localPosition = position;
		}
	}
	private void StopCredits()
	{
		isPlaying = false;
	}

	void Update()
	{
		// Centered on this object with size visibleArea and rebuilt every frame, so the fade edges
		// and the gizmo follow the object.
		bounds = new Bounds(transform.position, visibleArea);
		if (isPlaying)
		{
			MoveCredits();
			UpdateCreditsColor();
		}

	}

	public void OnDrawGizmos ()
	{
		Util.DrawBounds(bounds, Color.red);
	}
	
	private void MoveCredits()
	{
		parent.transform.localPosition =  parent.transform.localPosition + Vector3.up * Time.deltaTime * creditsSpeed;
	}
	
	private void UpdateCreditsColor()
	{
		for (int i = 0; i < lines.Count; i ++)
		{
			if (lines[i] == null)
			{
				continue;
			}
			float top = lines[i].transform.position.y + lines[i].GetComponent<Renderer>().bounds.extents.y;
			// A line whose top has passed the upper edge is fully hidden, and once that happens to
			// the lowest line the roll stops.
			if (top > bounds.max.y)
			{
				SetTextAlpha(lines[i], 0f);
				if (i == lines.Count - 1)
				{
					StopCredits();
				}
				continue;
			}
			float bottom = lines[i].transform.position.y - lines[i].GetComponent<Renderer>().bounds.extents.y;
			// Inside the upper fade band, alpha is the distance to the edge divided by
			// hidingDistance: with max.y 10, hidingDistance 2 and top 9, alpha is 0.5. A zero band
			// hides the line instead of dividing by zero.
			if (top > bounds.max.y - hidingDistance)
			{
				float newDistance = Mathf.Abs(top - bounds.max.y);
				if (hidingDistance == 0)
				{
					SetTextAlpha(lines[i], 0f);
				}
				else
				{
					SetTextAlpha(lines[i], newDistance / hidingDistance);
				}
			}
			else
			{
				// The lower edge fades the same way using the line's bottom, and lines wholly
				// below min.y stay hidden.
				if (bottom > bounds.min.y + hidingDistance)
				{
					SetTextAlpha(lines[i], 1f);
				}
				else
				{
					if (bottom > bounds.min.y)
					{
						float newDistance = Mathf.Abs(bottom - bounds.min.y);
						if (hidingDistance == 0)
						{
							SetTextAlpha(lines[i], 0f);
						}
						else
						{
							SetTextAlpha(lines[i], newDistance / hidingDistance);
						}
					}
					else
					{
						SetTextAlpha(lines[i], 0f);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Puts the same alpha on both gradient colors, assigning each one only when its alpha differs.
	/// </summary>
	private void SetTextAlpha(exSpriteFont font, float alpha)
	{
		Color col = font.topColor;
		if (col.a != alpha)
		{
			col.a = alpha;
			font.topColor = col;
		}
		col = font.botColor;
		if (col.a != alpha)
		{
			col.a = alpha;
			font.botColor = col;
		}
	}
}
