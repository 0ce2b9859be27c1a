using UnityEngine;

/// <summary>
/// GUI object that slides in to its placed position on Show and out by hiddenOffset on Hide. It
/// starts hidden. Timing uses real time, so it also moves while the game is paused.
/// </summary>
public class GuiTranslateObject : MonoBehaviour
{
	public Vector3 hiddenOffset = new Vector3(0f, -100f, 0f);
	public float translateTime = 0.25f;

	private Vector3 shownPosition;
	private Vector3 hiddenPosition;
	private Vector3 fromPosition;
	private Vector3 toPosition;
	private float moveStartTime;
	private bool moving;

	public bool IsShown { get; private set; }

	private void Awake()
	{
		shownPosition = transform.localPosition;
		hiddenPosition = shownPosition + hiddenOffset;
		transform.localPosition = hiddenPosition;
	}

	public void Show()
	{
		IsShown = true;
		MoveTo(shownPosition);
	}

	public void Hide()
	{
		IsShown = false;
		MoveTo(hiddenPosition);
	}

	private void MoveTo(Vector3 target)
	{
		fromPosition = transform.localPosition;
		toPosition = target;
		moveStartTime = Time.realtimeSinceStartup;
		moving = true;
	}

	private void Update()
	{
		if (!moving)
		{
			return;
		}

		float t = translateTime > 0f ? (Time.realtimeSinceStartup - moveStartTime) / translateTime : 1f;
		transform.localPosition = Vector3.Lerp(fromPosition, toPosition, Mathf.Clamp01(t));
		if (t >= 1f)
		{
			moving = false;
		}
	}
}
