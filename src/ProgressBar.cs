/*
 * Drives a time bar that shrinks as the level's elapsed time plus penalties approaches the star
 * thresholds, and animates a star each time a threshold passes. On LevelLoaded it takes the single
 * target time as the only threshold and resets the stars and the bar. Each Update recomputes the
 * bar width, applies it and checks for a crossed threshold.
 */
using System.Collections;
using AnimationContainers;
using ParkingGame.Gameplay;
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	public Transform bar;

	public exSpriteAnimation[] stars;

	private Vector3 scale = Vector3.one;

	private float[] timeThresholds;

	private int starIndex;

	private float elapsed;

	private float segmentTime;

	private float segmentCurrentTime;

	private float min;

	private void Start()
	{
		GameManager.Instance.LevelLoaded += LevelLoaded;
	}

	private void Update()
	{
		CalculateScale();
		AnimateBar();
		CheckStars();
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
		if (!GameManager.Instance.IsGameStarted || timeThresholds == null)
		{
			return;
		}
		float segmentWidth = 0.333f;
		elapsed = GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime;
		if (starIndex < timeThresholds.Length)
		{
			segmentTime = timeThresholds[starIndex];
			if (starIndex > 0)
			{
				segmentTime -= timeThresholds[starIndex - 1];
			}
			segmentCurrentTime = timeThresholds[starIndex] - elapsed;
			// Each threshold owns a third of the bar. Example: threshold 60, elapsed 30, index 0
			// gives min 0.667 and fill 0.667 + 30/60*0.333 = 0.833.
			min = 1f - (starIndex + 1) * segmentWidth;
		}
		else
		{
			// Past the last threshold, the rest of the bar measures the time left toward BestTime.
			segmentTime = GameManager.Instance.BestTime - timeThresholds[timeThresholds.Length - 1];
			segmentCurrentTime = GameManager.Instance.BestTime - elapsed;
			min = 0f;
			segmentWidth = 1f - segmentWidth * timeThresholds.Length;
		}
		float fill = min + segmentCurrentTime / segmentTime * segmentWidth;
		scale.x = Mathf.Clamp01(fill);
	}

	private void CheckStars()
	{
		if (GameManager.Instance.IsGameStarted && timeThresholds != null && starIndex < timeThresholds.Length && GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime >= timeThresholds[starIndex])
		{
			StartCoroutine(AnimateStar(starIndex));
			// starIndex advances immediately, so each threshold triggers only one animation.
			starIndex++;
		}
	}

	private IEnumerator AnimateStar(int starIndex)
	{
		yield return StartCoroutine(AnimationContainers.Animator.ScaleToRealTime(stars[starIndex].transform, Vector3.one * 1.2f, 0.25f));
		stars[starIndex].PlayDefault();
		stars[starIndex].transform.localScale = Vector3.one;
	}

	private void LevelLoaded()
	{
		if (GameManager.Instance.CurrentLevelSettings != null)
		{
			timeThresholds = new float[1] { GameManager.Instance.CurrentLevelSettings.TargetTime };
			foreach (exSpriteAnimation star in stars)
			{
				star.SetFrame(star.defaultAnimation.name, 0);
			}
			starIndex = 0;
			scale.x = 1f;
		}
	}
}
