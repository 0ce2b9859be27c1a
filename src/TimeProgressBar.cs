/*
 * Scales a bar's x axis to show the time left as a fraction of the level's best time while a game
 * is running. Each frame the fraction is computed, and the scale is written only when it changes.
 * On level load the bar is hidden for infinite-time levels and otherwise reset to full.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class TimeProgressBar : MonoBehaviour
{
	public Transform bar;

	private Vector3 scale = Vector3.one;

	private Color transparent;

	private Color opaque;

	private float segmentTime;

	private float segmentCurrentTime;

	private float min;

	private float scaleValue;

	private static TimeProgressBar instance;

	public static TimeProgressBar Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Object.FindObjectOfType(typeof(TimeProgressBar)) as TimeProgressBar;
			}
			return instance;
		}
	}

	private void Start()
	{
		GameManager.Instance.LevelLoaded += LevelLoaded;
	}

	private void Update()
	{
		CalculateScale();
		AnimateBar();
	}

	private void AnimateBar()
	{
		if (scale != bar.transform.localScale)
		{
			bar.transform.localScale = scale;
		}
	}

	private void CalculateScale()
	{
		if (GameManager.Instance.IsGameStarted)
		{
			segmentTime = GameManager.Instance.BestTime;
			segmentCurrentTime = GameManager.Instance.TimeLeft;
			min = 0f;
			// min is zero, so the value is just TimeLeft / BestTime: 30 left of 60 gives 0.5. The
			// clamp keeps the result between 0 and 1.
			scaleValue = min + segmentCurrentTime / segmentTime;
			scale.x = Mathf.Clamp01(scaleValue);
		}
	}

	private void LevelLoaded()
	{
		if (GameManager.Instance.IsInfiniteTime)
		{
			base.gameObject.SetActive(value: false);
		}
		else
		{
			base.gameObject.SetActive(value: true);
		}
		if (GameManager.Instance.CurrentLevelSettings != null)
		{
			StopAllCoroutines();
			// Resets both the cached scale and the bar, so the next frame starts from full.
			scale.x = 1f;
			bar.transform.localScale = Vector3.one;
		}
	}
}
