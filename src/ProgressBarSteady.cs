/*
 * Each frame scales the bar along x from elapsed plus penalty time and drives a star that marks
 * the level's target time. LevelLoaded, subscribed in Start, hides the object for infinite-time
 * levels and those with a negative target. It also resets the bar, the star frame and the flags,
 * and pins the star to the bar's full-width right edge. The bar falls from full to half over the
 * target time, then from half to empty at BestTime. As the target nears, the star blinks through
 * coroutines, and once the target is passed the highlight fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;

// Displays a progress bar showing the remaining level time.
public class ProgressBarSteady : MonoBehaviour
{
	/// <summary>
	/// Found lazily with FindObjectOfType on first access, and it stays null if no instance exists
	/// in the scene.
	/// </summary>
	private static ProgressBarSteady instance;

	public static ProgressBarSteady Instance
	{
		get
		{
			if(instance == null)
			{
				instance = FindObjectOfType(typeof(ProgressBarSteady)) as ProgressBarSteady;
			}
			return instance;
		}
	}

	public Transform bar;
	public exSpriteAnimation star;
	GameObjectAnimation starAnimation;
	public exSprite starHighlight;

	public float starWarningTime = 4;
	
	float targetTime;
	Vector3 scale = Vector3.one;

	Color transparent, opaque;

	bool isWarning;
	bool isDisabling;

	void Start ()
	{
		GameManager.Instance.LevelLoaded += LevelLoaded;
		
		// Setup the colours
		opaque = starHighlight.color;
		opaque.a = 1;
		
		transparent = opaque;
		transparent.a = 0;
		
		starHighlight.color = transparent;

		starAnimation = star.GetComponent<GameObjectAnimation>();
	}
	
	void Update ()
	{
		CalculateScale();
		AnimateBar();
		CheckStar();
	}
	
	void AnimateBar()
	{
		// If the current scale doesn't match what we want it to be, change it
		if(scale != bar.transform.localScale)
		{
			bar.transform.localScale = scale;
		}
	}
	
	
	void CalculateScale()
	{
		if(GameManager.Instance.IsGameStarted)
		{
			float barMaxSize = 0.5f; // max size of bar, not full scale (0.5 is 50%)
			
			float timeElapsed = GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime;
			
			float totalSize;
			float value;
			float offset;
			
			// With a target of 60 and a BestTime of 90, an elapsed time of 30 gives 0.5 +
			// 30/60*0.5 = 0.75, and 75 gives 15/30*0.5 = 0.25; past 90 the value goes negative and
			// is clamped to 0.
			if(timeElapsed < targetTime)
			{
				// Now from 100% to 50%;
				totalSize = targetTime;
				value = targetTime - timeElapsed;
				offset = barMaxSize;
			}
			else
			{
				totalSize = GameManager.Instance.BestTime - targetTime;
				value = GameManager.Instance.BestTime - timeElapsed;
				offset = 0;
			}

			float perc = (offset + (value / totalSize * barMaxSize));
			
			scale.x = Mathf.Clamp01(perc);
		}
	}

	void CheckStar()
	{
		if(GameManager.Instance.IsGameStarted)
		{
			// The star is released once BestTime minus TimeLeft reaches the target time.
			float targetTimeLeft = GameManager.Instance.BestTime - GameManager.Instance.TimeLeft;
			
			if(targetTimeLeft >= targetTime && !isDisabling)
			{
				// Stops the blinking coroutine before the fade starts, so only one coroutine
				// writes starHighlight's color; isDisabling then latches until the next
				// LevelLoaded, so the fade runs once per level.
				StopAllCoroutines();
				starAnimation.Stop();

				isWarning = false;

				StartCoroutine(StopHighlightSmooth());
				isDisabling = true;
			}
			else if(targetTime - targetTimeLeft < starWarningTime && !isWarning && !isDisabling)
			{
				isWarning = true;
				AnimateStarWarning();
			}
		}
	}
	
	IEnumerator StopHighlightSmooth()
	{
		yield return StartCoroutine(AnimationContainers.Animator.LerpExSpriteToColor(starHighlight, transparent, .25f));
		star.SetFrame(star.defaultAnimation.name, 0);
	}
	
	IEnumerator AnimateStartHighlight()
	{
		Color current = opaque;
		
		// The highlight alternates between opaque and transparent in half-second lerps while
		// isWarning stays set.
		while(isWarning)
		{
			yield return StartCoroutine(AnimationContainers.Animator.LerpExSpriteToColor(starHighlight, current, .5f));
			
			current = (current == opaque) ? transparent : opaque;
		}
		
		starHighlight.color = transparent;
	}

	void AnimateStarWarning()
	{
		starAnimation.Play(starAnimation.animationTime * .5f);

		StartCoroutine(AnimateStartHighlight());
	}

	void LevelLoaded()
	{
		if(GameManager.Instance.IsInfiniteTime)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}

		if(GameManager.Instance.CurrentLevelSettings != null)
		{
			StopAllCoroutines();
			starAnimation.Stop();

			starAnimation.SetAnimationTime(starAnimation.animationTime * .5f);
			star.SetFrame(star.defaultAnimation.name, 1);
			starHighlight.color = transparent;
			
			targetTime = GameManager.Instance.CurrentLevelSettings.TargetTime;

			// A negative target deactivates the object, but the reset below still runs.
			if(targetTime < 0)
			{
				gameObject.SetActive(false);
			}
			
			scale.x = 1;
			bar.transform.localScale = Vector3.one;

			isWarning = false;
			isDisabling = false;

			PlaceStar();
		}
	}

	void PlaceStar()
	{
		Vector3 starPos = star.transform.position;
		Vector3 barPos = bar.transform.position;

		// Measured just after the bar was reset to full scale, so the star sits at the full bar's
		// right edge.
		starPos.x = barPos.x + bar.GetComponent<Renderer>().bounds.extents.x;

		star.transform.position = starPos;
	}
}
