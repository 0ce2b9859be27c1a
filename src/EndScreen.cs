/*
 * Runs the end-of-level screen. Start subscribes to GameManager's finish, restart and level-loaded
 * events. A finish opens the end menus and starts EndGameAnimation, which pauses the level, sets
 * the panels, counts up the target, best and achieved times, plays the fail sign or the star or
 * medal reveal, and then the finish sounds. starCountSave holds the star count recorded at load or
 * restart, so ShowMedal draws earlier stars or medals at once and AnimateMedal animates only new
 * ones. Load and restart stop every coroutine and clear isEndAnimationPlaying, so the next finish
 * can play again.
 */
using System;
using System.Collections;
using AnimationContainers;
using ParkingGame.Gameplay;
using UnityEngine;
using Settings;
using ParkingGame.Scoring;
using InputManagement;

public class EndScreen : MonoBehaviour
{
	/// <summary>
	/// Duration in seconds of every number count-up on this screen.
	/// </summary>
	public readonly float textAnimationTime = 1.2f;
	public exSpriteFont timeFont;
	public exSpriteFont timeScoreFont;
	public exSpriteFont targetTime;
	public exSpriteFont personalBest;
	public exSpriteFont worldRank;
	public TextMesh levelName;
	public GameObject particleEmiter;
	public Stars stars;
	public StarsVisualization starsVisualization;
	public SpriteRenderer failSign;
	public GameObject buttonsSuccess;
	public GameObject buttonsFailure;
	public GameObject elementsSuccess;
	public GameObject elementsFailure;
	public GameObject Button;
	public GameObject result;
	/// <summary>
	/// Seconds each star takes to pop from zero to full scale.
	/// </summary>
	private float enableObjectDefaultTime = 0.75f;
	/// <summary>
	/// Star count recorded before the attempt; ShowMedal and AnimateMedal compare it with the new
	/// count to split old stars from newly earned ones.
	/// </summary>
	private int starCountSave;
	private ObserverCollider observerCollider;
	/// <summary>
	/// Counts star sounds played in this end screen; it offsets the next star sound so successive
	/// stars play successive sounds.
	/// </summary>
	private int starsPlayed;
	/// <summary>
	/// Guards against starting a second EndGameAnimation while one is still running.
	/// </summary>
	private bool isEndAnimationPlaying;
	/// <summary>
	/// Fail sign colour captured at Start; AnimateFail fades back to it after making the sign
	/// transparent.
	/// </summary>
	private Color failSignStartColor;

	private static EndScreen instance;

	[Serializable]
	public class Stars
	{
		public GameObject star1;
		public GameObject star2;
		public GameObject star3;
	}

	/// <summary>
	/// Finds the scene's EndScreen on first use and caches it; it stays null if none exists.
	/// </summary>
	public static EndScreen Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(EndScreen)) as EndScreen;
			} 
			
			return instance;
		}
	}

	private void Start()
	{
		// In async multiplayer nothing is subscribed and observerCollider stays unset, so none of
		// the handlers below run.
		if (Settings.GameSettings.Instance.levelSettings.GameplayType == GameplayType.AsyncMultiplayer)
			return;

		observerCollider = GetComponent<ObserverCollider>();
		GameManager.Instance.GameFinished += HandleGameFinished;
		GameManager.Instance.GameRestart += HandleGameRestart;
		GameManager.Instance.LevelLoaded += HandleLevelLoaded;

		if (failSign != null)
		{
			failSignStartColor = failSign.color;
		}
	}

	private void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameFinished -= HandleGameFinished;
			GameManager.Instance.GameRestart -= HandleGameRestart;
			GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
		}
	}

	/// <summary>
	/// Shows the parsed rank as text when it is below 100000, "100k+" otherwise (for example
	/// "123456" becomes "100k+"), and "N/A" when the string is not an integer.
	/// </summary>
	private void HandlePluginManagerGetWorldRankSucesfullEvent(string value)
	{
		int rank;

		if (int.TryParse(value, out rank))
		{
			if (rank < 100000)
			{
				if (worldRank != null)
				{
					worldRank.text = value;
				}
			}
			else
			{
				worldRank.text = "100k+";
			}
		}
		else
		{
			HandleWorldRankFailed();
		}
	}

	private void HandleWorldRankFailed()
	{
		if (worldRank != null)
		{
			worldRank.text = "N/A";
		}
	}	

	/// <summary>
	/// One-shot handler: it removes itself, then stops the high-score wait. The wait is started by
	/// name, so stopping it by the same name matches.
	/// </summary>
	private void HandleObserverColliderTouchUp(ObserverTouch touch)
	{
		observerCollider.TouchUp -= HandleObserverColliderTouchUp;
		StopCoroutine("WaitAndDisableHighScore");
	}

	/// <summary>
	/// Subscribes the touch handler, resets the star sound counter so the first star plays Star1,
	/// and opens the background and end-game menus.
	/// </summary>
	private void HandleGameFinished()
	{
		GameManager.Instance.EnableBtn();
		observerCollider.TouchUp += HandleObserverColliderTouchUp;
		starsPlayed = 0;
		MenuManager.Instance.OpenMenu("BackgroundMenu", false);
		MenuManager.Instance.OpenMenu("EndGameMenu", false);

		// A second finish event during the animation is ignored instead of starting an overlapping
		// one.
		if (!isEndAnimationPlaying)
		{
			isEndAnimationPlaying = true;
			StartCoroutine(EndGameAnimation());
		}
	}

	/// <summary>
	/// Cancels any running end animation and takes the stored star count as the baseline, using 0
	/// when there is no score data yet.
	/// </summary>
	private void HandleLevelLoaded()
	{
		observerCollider.TouchUp -= HandleObserverColliderTouchUp;
		StopAllCoroutines();
		isEndAnimationPlaying = false;
		starCountSave = GameManager.Instance.CurrentScoreData != null ? GameManager.Instance.CurrentScoreData.StarCount : 0;
	}

	private void HandleGameRestart()
	{
		observerCollider.TouchUp -= HandleObserverColliderTouchUp;
		StopAllCoroutines();
		isEndAnimationPlaying = false;
		// Undoes the 3x scale that AnimateFail applies, so the sign starts from normal size next
		// time.
		failSign.transform.localScale = Vector3.one;
		starCountSave = GameManager.Instance.CurrentScoreData.StarCount;
	}			

	//finished game success or failed
	private IEnumerator EndGameAnimation()
	{
		// GameMode is copied into a local because GetNextLevelName takes it by ref, so any change
		// it makes stays in the local.
		GameMode gameMode = GameSettings.Instance.levelSettings.GameMode;
		// A finished level with no next level name opens the congratulations menu on top of the
		// end screen.
		if (GameManager.Instance.GameResult == GameResult.Finished && string.IsNullOrEmpty(GameManager.Instance.GetNextLevelName(ref gameMode, GameManager.Instance.LevelIndex)))
		{
			MenuManager.Instance.OpenMenu("CongratulationsMenu");
		}

		SetButtonPanel();
		SetResultElements();
		HideObjects();
		SetLevelName();
		// The level is paused before any animation. Everything after this uses real-time waits and
		// scaling so it keeps running.
		GameManager.Instance.PauseLevel(true);
		timeFont.text = timeScoreFont.text = targetTime.text = personalBest.text = string.Empty;
		worldRank.text = "N/A";

		float levelTime = GameManager.Instance.Score.ScoredTime;		
		// Started without waiting, so the target time counts up alongside the steps that follow.
		StartCoroutine(AnimateText(0f, GameManager.Instance.BestTime, targetTime, TextUtils.TimeFormater, textAnimationTime));

		// On failure the sequence waits the audio pause-fade time and then the whole fail sign
		// animation before showing the times.
		if (GameManager.Instance.GameResult == GameResult.Failed)
		{
			yield return StartCoroutine(ParkingGame.Util.WaitForSecondsRealTime(AudioManager.Instance.pauseFadeTime));
			yield return StartCoroutine(AnimateFail());
		}

		LevelScoreData scoreData = GameManager.Instance.CurrentScoreData;
		if (scoreData != null)
		{
			// A TimeBest of zero or less means no recorded best, shown as "N/A".
			if (scoreData.TimeBest > 0f)
			{
				StartCoroutine(AnimateText(0f, scoreData.TimeBest, personalBest, TextUtils.TimeFormater, textAnimationTime));
			}
			else
			{
				personalBest.text = "N/A";
			}
		}

		if (starsVisualization != null)
		{
			// Draws already-earned medals or stars immediately, before the animated reveal of new
			// ones.
			ShowMedal();
		}

		// Only the achieved time is awaited, so the success reveal starts after this count-up
		// ends.
		yield return StartCoroutine(AnimateText(0f, levelTime, timeFont, TextUtils.TimeFormater, textAnimationTime));

		if (GameManager.Instance.GameResult == GameResult.Finished)
		{
			yield return StartCoroutine(AnimateSuccess());			
		}

		// Finish sounds play only on the star layout; with medals, AnimateMedal plays its own
		// sounds.
		if (starsVisualization == null)
		{
			HandleFinishSounds();
		}

		// Cleared only after the full sequence, so a finish during the sequence is ignored.
		isEndAnimationPlaying = false;
	}

	//end game animation with success
	private IEnumerator AnimateSuccess()
	{
		if (starsVisualization == null)
		{
			StartCoroutine("AnimateStars");
		}
		else
		{
			StartCoroutine("AnimateMedal");
		}

		int timeScore = GameManager.Instance.Score.finalScore;		
		yield return StartCoroutine(AnimateText(0f, timeScore, timeScoreFont, TextUtils.IntFormater, textAnimationTime));
	}

	//end game animation with fail
	private IEnumerator AnimateFail()
	{
		failSign.transform.localScale = Vector3.one * 3f;
		Color color = failSignStartColor;
		Color transparent = failSign.color;
		transparent.a = 0f;
		failSign.color = transparent;
		failSign.gameObject.SetActive(true);

		StartCoroutine(AnimationContainers.Animator.ScaleToRealTime(failSign.transform, Vector3.one, 0.5f, Ease.EaseInExpo));
		yield return StartCoroutine(AnimationContainers.Animator.LerpMeshColorRealTime(failSign, color, 0.5f));

		AudioManager.Instance.Play(Sound.Fail);
	}

	private void SetResultElements()
	{
		// An interstitial is shown first whenever its flag is set, before the result elements are
		// switched.
		if (BELTEVANInterface.Instance.GetIntersFlag())
			BELTEVANInterface.Instance.ShowInters();
		
		if (GameManager.Instance.GameResult == GameResult.Finished)
		{
			elementsFailure.SetActive(false);
			elementsSuccess.SetActive(true);
		}
		else
		{
			elementsFailure.SetActive(true);
			elementsSuccess.SetActive(false);
		}
	}

	/// <summary>
	/// The button set follows NextUnlocked, not GameResult, so a failed attempt still gets the
	/// success buttons when the next level is already open.
	/// </summary>
	private void SetButtonPanel()
	{
		if (GameManager.Instance.NextUnlocked)
		{
			buttonsSuccess.SetActive(true);
			buttonsFailure.SetActive(false);
		}
		else
		{
			buttonsSuccess.SetActive(false);
			buttonsFailure.SetActive(true);
		}
	}

	private void SetLevelName()
	{
		int levelNumber;

		// Strips "level" (case-sensitive) and parses the rest. "level12" becomes the fixed prefix
		// plus "12". A name that still does not parse is shown as it is.
		if (int.TryParse(GameSettings.Instance.levelSettings.LevelName.Replace("level", string.Empty), out levelNumber))
		{
			levelName.text = "任务" + levelNumber.ToString();
		}
		else
		{
			levelName.text = GameSettings.Instance.levelSettings.LevelName;
		}
	}

	private void HandleFinishSounds()
	{

		// A new high score on a level already played plays the high-score sound, turns on the
		// particles and starts the 3-second wait.
		if (GameManager.Instance.Score.isHighscore && !GameManager.Instance.Score.isFirst)
		{		
			// play success sound beat level or beat highscore
			AudioManager.Instance.Play(Sound.Highscore);

			if (particleEmiter != null)
			{
				particleEmiter.SetActive(true);
			}

			AnimateHighScore();
		}

		// On a first completion the high-score sound plays only when all stars were earned.
		if (GameManager.Instance.Score.isHighscore && GameManager.Instance.Score.isFirst)
		{
		
			if (GameManager.Instance.Score.AllStars)
			{
				AudioManager.Instance.Play(Sound.Highscore);
			}
		}

		// Any nonzero final score also plays the low-score sound, so it can play together with the
		// sounds above.
		if (GameManager.Instance.Score.finalScore != 0)
		{			
			AudioManager.Instance.Play(Sound.Lowscore);
		}

		if (starsPlayed == 3)
		{
			AudioManager.Instance.Play(Sound.Star1 + starsPlayed);
		}
	}

	/// <summary>
	/// Reveals up to three stars one after another, each waiting for the previous pop to finish.
	/// </summary>
	private IEnumerator AnimateStars()
	{	
		int starCount = GameManager.Instance.Score.StarCount;

		//animate stars
		if (starCount > 0)
		{
			yield return StartCoroutine(SetStarState(true, stars.star1));
		}

		if (starCount > 1)
		{
			yield return StartCoroutine(SetStarState(true, stars.star2));
		}

		if (starCount > 2)
		{
			yield return StartCoroutine(SetStarState(true, stars.star3));
		}
	}

	//animate for medal:silver and medal:golden
	private IEnumerator AnimateMedal()
	{
		int starCount = GameManager.Instance.Score.StarCount;
		
		if (starsVisualization.medals.Length > 0)
		{
			// Nothing animates unless the star count went up since load or restart.
			if (starCountSave < starCount)
			{
				if (starCount>0 && !starsVisualization.medals[0].isActiveAndEnabled)
				{
					AudioManager.Instance.Play(Sound.Highscore);
					starsVisualization.medals[0].gameObject.SetActive(true);
					starsVisualization.medals[0].Play();
					yield return StartCoroutine(ParkingGame.Util.WaitForSecondsRealTime(starsVisualization.medals[0].animationTime));
				}
				
				if (starCount>1 && !starsVisualization.medals[1].isActiveAndEnabled)
				{	
					AudioManager.Instance.Play(Sound.Highscore);
					starsVisualization.medals[1].gameObject.SetActive(true);
					starsVisualization.medals[1].Play();
					yield return StartCoroutine(ParkingGame.Util.WaitForSecondsRealTime(starsVisualization.medals[1].animationTime));
				}

				if (starCount>2 && !starsVisualization.medals[2].isActiveAndEnabled)
				{	
					AudioManager.Instance.Play(Sound.Highscore);
					starsVisualization.medals[2].gameObject.SetActive(true);
					starsVisualization.medals[2].Play();
					yield return StartCoroutine(ParkingGame.Util.WaitForSecondsRealTime(starsVisualization.medals[2].animationTime));
				}
			}
		}
		else
		{
			//animate stars
			if (starCountSave < starCount)
			{
				AudioManager.Instance.Play(Sound.Highscore);
				if (starCount == 1)
				{
					yield return StartCoroutine(SetStarState(true, stars.star1));
				}

				if (starCount == 2)
				{
					yield return StartCoroutine(SetStarState(true, stars.star2));
				}

				if (starCount == 3)
				{
					yield return StartCoroutine(SetStarState(true, stars.star3));
				}
			}
		}
	}

	/// <summary>
	/// Shows the earlier result statically. With medals, when nothing improved it shows medals up
	/// to the current count, otherwise up to the saved count. The highest ones are left for
	/// AnimateMedal. Without medals it shows all current stars when nothing improved, or all but
	/// the top star when it did.
	/// </summary>
	private void ShowMedal()
	{
		int starCount = GameManager.Instance.Score.StarCount;
		
		if (starsVisualization.medals.Length > 0)
		{
			if (starCountSave >= starCount)
			{
				if (starCount == 1)
				{
					starsVisualization.medals[0].gameObject.SetActive(true);
					starsVisualization.medals[0].SetLastFrame();
				}
					
				if (starCount == 2)
				{
					starsVisualization.medals[0].gameObject.SetActive(true);
					starsVisualization.medals[1].gameObject.SetActive(true);
					starsVisualization.medals[0].SetLastFrame();
					starsVisualization.medals[1].SetLastFrame();
				}

				if (starCount == 3)
				{
					starsVisualization.medals[0].gameObject.SetActive(true);
					starsVisualization.medals[1].gameObject.SetActive(true);
					starsVisualization.medals[2].gameObject.SetActive(true);
					starsVisualization.medals[0].SetLastFrame();
					starsVisualization.medals[1].SetLastFrame();				
					starsVisualization.medals[2].SetLastFrame();
				}
			}
			else
			{
				if (starCountSave == 1)
				{
					starsVisualization.medals[0].gameObject.SetActive(true);
					starsVisualization.medals[0].SetLastFrame();
				}
					
				if (starCountSave == 2)
				{
					starsVisualization.medals[0].gameObject.SetActive(true);
					starsVisualization.medals[1].gameObject.SetActive(true);
					starsVisualization.medals[0].SetLastFrame();
					starsVisualization.medals[1].SetLastFrame();
				}

				if (starCountSave == 3)
				{
					starsVisualization.medals[0].gameObject.SetActive(true);
					starsVisualization.medals[1].gameObject.SetActive(true);
					starsVisualization.medals[2].gameObject.SetActive(true);
					starsVisualization.medals[0].SetLastFrame();
					starsVisualization.medals[1].SetLastFrame();
					starsVisualization.medals[2].SetLastFrame();
				}	
			}
		}
		else
		{
			if (starCountSave >= starCount)
			{
				if (starCount == 1)
				{
					SetStarStateNow(true, stars.star1);
				}
					
				if (starCount == 2)
				{
					SetStarStateNow(true, stars.star1);
					SetStarStateNow(true, stars.star2);
				}
	
				if (starCount == 3)
				{
					SetStarStateNow(true, stars.star1);
					SetStarStateNow(true, stars.star2);
					SetStarStateNow(true, stars.star3);
				}
			}
			else
			{
				if (starCount == 2)
				{
					SetStarStateNow(true, stars.star1);
				}
	
				if (starCount == 3)
				{
					SetStarStateNow(true, stars.star1);
					SetStarStateNow(true, stars.star2);
				}
			}
		}
	}

	/// <summary>
	/// Each frame lerps the current value toward the target by elapsed/animationTime. elapsed is
	/// updated after the lerp, so the first frame moves nothing, and later frames close a growing
	/// share of the remaining gap. Timing uses realtimeSinceStartup, so Time.timeScale has no
	/// effect. The target is written exactly at the end. Example: at 0.6 s of 1.2 s, half the
	/// remaining gap closes.
	/// </summary>
	public IEnumerator AnimateText(float from, float to, exSpriteFont font, FormatValueToString formater, float animationTime)
	{
		float startTime = Time.realtimeSinceStartup;
		float elapsedTime = 0f;
		float currentValue = from;

		do
		{	
			currentValue = Mathf.Lerp(currentValue, to, elapsedTime / animationTime);
			elapsedTime = Time.realtimeSinceStartup - startTime;
			font.text = formater(currentValue);
			yield return 0;
		}
		while (elapsedTime < animationTime);

		font.text = formater(to);
	}

	/// <summary>
	/// Same count-up as AnimateText, writing to a TextMesh instead.
	/// </summary>
	public IEnumerator AnimateText1(float from, float to, TextMesh font, FormatValueToString formater, float animationTime)
	{
		float startTime = Time.realtimeSinceStartup;
		float elapsedTime = 0f;
		float currentValue = from;

		do
		{	
			currentValue = Mathf.Lerp(currentValue, to, elapsedTime / animationTime);
			elapsedTime = Time.realtimeSinceStartup - startTime;
			font.text = formater(currentValue);
			yield return 0;
		}
		while (elapsedTime < animationTime);

		font.text = formater(to);
	}	

	private IEnumerator SetStarState(bool state, GameObject star) 
	{
		// Sets the star's default animation to frame 1 when on and 0 when off, if the star has an
		// animation.
		exSpriteAnimation animation = star.GetComponent<exSpriteAnimation>();
		if (animation != null) 
		{
			 animation.SetFrame(animation.defaultAnimation.name, ParkingGame.Util.BoolToInt(state));
		}
			
		if (state) 
		{
			// Star1 offset by starsPlayed plays a different sound for each successive star.
			AudioManager.Instance.Play(Sound.Star1 + starsPlayed);
			starsPlayed++;
		}

		// Pops the star from zero to full scale and waits for it, so AnimateStars can sequence
		// stars.
		yield return StartCoroutine(EnableObject(star, Vector3.zero, Vector3.one, enableObjectDefaultTime));
	}

	/// <summary>
	/// Shows a star instantly at full scale with no sound.
	/// </summary>
	private void SetStarStateNow(bool state, GameObject star)
	{
		star.SetActive(true);
		star.transform.localScale = Vector3.one;
	}


	private void SetCommentState(GameObject comment)
	{
		StartCoroutine(EnableObject(comment, Vector3.zero, Vector3.one, 0.5f));
	}

	private void SetCommentState(GameObject comment, Vector3 startScale, Vector3 scale, float time)
	{
		StartCoroutine(EnableObject(comment, startScale, scale, time));
	}

	private void AnimateHighScore()
	{
		StartCoroutine("WaitAndDisableHighScore");
	}

	/// <summary>
	/// Waits three seconds of scaled time; HandleObserverColliderTouchUp can stop it early.
	/// </summary>
	private IEnumerator WaitAndDisableHighScore()
	{
		yield return new WaitForSeconds(3f);
	}

	/// <summary>
	/// Resets stars, particles and the fail sign before each end screen.
	/// </summary>
	private void HideObjects()
	{
		stars.star1.SetActive(false);
		stars.star2.SetActive(false);
		stars.star3.SetActive(false);

		if (particleEmiter != null)
		{
			particleEmiter.SetActive(false);
		}

		failSign.gameObject.SetActive(false);
	}

	private void EnableObjectDefault(GameObject gameObject)
	{
		StartCoroutine(EnableObject(gameObject, Vector3.zero, Vector3.one, enableObjectDefaultTime));
	}

	/// <summary>
	/// The object is made active and set to its starting scale before animating, so it grows from
	/// that scale instead of jumping.
	/// </summary>
	private IEnumerator EnableObject(GameObject gameObject, Vector3 startingScale, Vector3 targetScale, float time)
	{	
		gameObject.SetActive(true);
		gameObject.transform.localScale = startingScale;
		yield return StartCoroutine(AnimateObject(gameObject.transform, targetScale, time));
	}

	/// <summary>
	/// Uses an elastic ease-out in real time, so the pop plays while the level is paused.
	/// </summary>
	private IEnumerator AnimateObject(Transform transform, Vector3 targetScale, float time)
	{
		yield return StartCoroutine(AnimationContainers.Animator.ScaleToRealTime(transform, targetScale, time, Ease.EaseOutElastic));
	}

	/// <summary>
	/// Turns a counted value into display text; integer scores pass through as floats.
	/// </summary>
	public delegate string FormatValueToString(float value);
}
