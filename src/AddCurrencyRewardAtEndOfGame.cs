/*
 * Pays a coin reward at the end of a level based on how many stars the player gained over the
 * saved result for that level. On game start it reads the current level settings, the level's
 * "reward" custom parameter and the saved star count. On game finish it recomputes the reward from
 * the final star count, adds it to the coin total in PlayerPrefs, refreshes the on-screen total
 * and raises CurrencyRewardCalculated. A double-reward button, when present, credits the reward
 * once more to the store currency after it reports ButtonUp. HandleGameStarted has to run before
 * HandleGameFinished for the stored reward and star counts to be current.
 */
using IAP;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.GameConfiguration;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using UnityEngine;

public class AddCurrencyRewardAtEndOfGame : MonoBehaviour
{
	/// <summary>
	/// Star count saved for this level before the run; a value of 3 means the level is already
	/// maxed and earns nothing.
	/// </summary>
	private int startStarCount;

	private int endStarCount;

	private int rewardValue;

	/// <summary>
	/// Boxed value of the level's "reward" parameter. CalculateRewardValue unboxes it as int, which
	/// throws InvalidCastException unless it holds an int.
	/// </summary>
	private object rewardParameter;

	private GameMode gameMode;

	private GameDifficulty gameDifficulty;

	private VehicleType vehicleType;

	private string levelName;

	public GameObject notEarnedGoldYetObject;

	public GameObject doubleRewardButton;

	private ConditionalButton doubleRewardConditionalButton;

	private static AddCurrencyRewardAtEndOfGame instance;

	/// <summary>
	/// Receives the amount earned and whether the level already had three stars when the run
	/// started.
	/// </summary>
	public System.Action<int, bool> CurrencyRewardCalculated;

	public static AddCurrencyRewardAtEndOfGame Instance
	{
		get
		{
			// Finds the scene instance lazily on first access and caches it.
			if (instance == null)
			{
				instance = UnityEngine.Object.FindObjectOfType(typeof(AddCurrencyRewardAtEndOfGame)) as AddCurrencyRewardAtEndOfGame;
			}
			return instance;
		}
		private set
		{
			instance = value;
		}
	}

	public TextMesh totalNum;

	private int addCoinsNum;

	public static bool enableanim;

	private float coinsanisepped;

	private void Awake()
	{
		GameManager.Instance.GameStarted += HandleGameStarted;
		GameManager.Instance.GameFinished += HandleGameFinished;
		if (doubleRewardButton != null)
		{
			doubleRewardConditionalButton = doubleRewardButton.GetComponent<ConditionalButton>();
			if (doubleRewardConditionalButton != null)
			{
				doubleRewardConditionalButton.ButtonUp += HandleVideoWatched;
			}
		}
	}

	private void OnDestroy()
	{
		// Unity's bool conversion is false once GameManager has been destroyed, and unsubscribing
		// is then skipped.
		if ((bool)GameManager.Instance)
		{
			GameManager.Instance.GameFinished -= HandleGameFinished;
			GameManager.Instance.GameStarted -= HandleGameStarted;
		}
		if (doubleRewardConditionalButton != null)
		{
			doubleRewardConditionalButton.ButtonUp -= HandleVideoWatched;
		}
	}

	private void GetLevelParams()
	{
		gameMode = Settings.GameSettings.Instance.levelSettings.GameMode;
		gameDifficulty = Settings.GameSettings.Instance.levelSettings.GameDifficulty;
		vehicleType = Settings.GameSettings.Instance.levelSettings.VehicleType;
		levelName = Settings.GameSettings.Instance.levelSettings.LevelName;
	}

	private void HandleGameStarted()
	{
		GetLevelParams();
		// Without a "reward" parameter, rewardParameter stays unset and HandleGameFinished gives
		// nothing.
		if (!GameConfigDataManager.Instance.Config.TryGetCustomParameter(gameMode, levelName, "reward", out rewardParameter))
		{
			return;
		}
		if (notEarnedGoldYetObject != null)
		{
			notEarnedGoldYetObject.SetActive(false);
		}
		string[] levelList = LevelDataManager.Instance.GetLevelList(gameMode);
		// With no level list for this mode, the level counts as already at three stars, so
		// CalculateRewardValue returns 0.
		if (levelList == null)
		{
			startStarCount = 3;
			return;
		}
		// Assumes score entries share indexes with the level list, so list[levelIndex] is this
		// level's score.
		System.Collections.Generic.List<LevelScoreData> list = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicleType);
		int levelIndex = -1;
		for (int i = 0; i < levelList.Length; i++)
		{
			if (levelList[i] == levelName)
			{
				levelIndex = i;
				break;
			}
		}
		// If the level name is not in the list, startStarCount keeps whatever it held before.
		if (levelIndex != -1)
		{
			startStarCount = list[levelIndex].StarCount;
		}
	}

	private void Update()
	{
	}

	private void HandleGameFinished()
	{
		UnityEngine.Debug.Log("dasdsdasdassssadsadasdsadasdqe");
		// rewardParameter keeps a value from an earlier level if a later level has no reward
		// parameter, since the failed lookup does not clear it here.
		if (rewardParameter != null)
		{
			UnityEngine.Debug.Log("10000000000000293120391230123");
			int reward = CalculateRewardValue();
			if (reward > 0)
			{
				PlayerPrefs.SetInt(Gemm.totalCoins, PlayerPrefs.GetInt(Gemm.totalCoins) + reward);
				UpdateCoinsNum();
			}
			// Shows the hint only when the level is below three stars both before and after this
			// run.
			if (endStarCount < 3 && startStarCount < 3 && notEarnedGoldYetObject != null)
			{
				notEarnedGoldYetObject.SetActive(true);
			}
			if (doubleRewardButton != null)
			{
				doubleRewardButton.SetActive(reward > 0);
			}
			// alreadyMax is true only when the level started at three stars, and in that case the
			// reported reward is always 0.
			if (startStarCount < 3)
			{
				OnCurrencyRewardCalculated(reward, alreadyMax: false);
				return;
			}
			UnityEngine.Debug.Log("asdsadsadsadaswq");
			OnCurrencyRewardCalculated(reward, alreadyMax: true);
		}
	}

	public void UpdateCoinsNum()
	{
		totalNum.text = PlayerPrefs.GetInt(Gemm.totalCoins).ToString();
	}

	private void HandleVideoWatched(Button button)
	{
		if (doubleRewardButton != null)
		{
			// Hides the button so the bonus is claimed once per display. The star counts are
			// unchanged, so the recomputed reward equals the one paid at finish; listeners are
			// told double that amount.
			doubleRewardButton.SetActive(value: false);
		}
		int reward = CalculateRewardValue();
		if (reward > 0)
		{
			StoreManager.Instance.SetCurrencyCount(StoreManager.Instance.CurrencyCount + reward);
			OnCurrencyRewardCalculated(2 * reward, alreadyMax: false);
		}
	}

	private int CalculateRewardValue()
	{
		int reward = 0;
		// Also stores endStarCount, which HandleGameFinished reads right after this call.
		endStarCount = GameManager.Instance.Score.StarCount;
		// Pays only when the level was finished, stars improved and the level was not already at
		// three stars.
		if (GameManager.Instance.GameResult == GameResult.Finished && endStarCount - startStarCount > 0 && startStarCount < 3)
		{
			// Each star gained is worth a quarter of the parameter, and reaching three stars adds
			// one more quarter. Example: parameter 100, 1 star before and 3 after gives
			// (int)(100*0.5)=50 plus 25, so 75; going from 0 to 3 gives 100.
			reward = (int)((int)rewardParameter * ((endStarCount - startStarCount) * 0.25f));
			if (endStarCount == 3)
			{
				reward += (int)((int)rewardParameter * 0.25f);
			}
			return reward;
		}
		return 0;
	}

	public void AddCoinsDouble()
	{
		// Adds one more reward straight to the PlayerPrefs coin total and refreshes the display.
		int reward = CalculateRewardValue();
		int value = PlayerPrefs.GetInt(Gemm.totalCoins) + reward;
		PlayerPrefs.SetInt(Gemm.totalCoins, value);
		UpdateCoinsNum();
	}

	private void OnCurrencyRewardCalculated(int amount, bool alreadyMax)
	{
		if (CurrencyRewardCalculated != null)
		{
			CurrencyRewardCalculated(amount, alreadyMax);
		}
	}

	private void Coinsanim()
	{
		// While a reward is due, shows the saved total plus one and plays the coin sound; with no
		// reward it clears enableanim.
		addCoinsNum = CalculateRewardValue();
		UnityEngine.Debug.Log(addCoinsNum);
		int coins = PlayerPrefs.GetInt(Gemm.totalCoins);
		if (addCoinsNum != 0)
		{
			AudioManager.Instance.Play(Sound.Coins);
			addCoinsNum--;
			coins++;
			UnityEngine.Debug.Log(coins);
			totalNum.text = coins.ToString();
		}
		else
		{
			enableanim = false;
		}
	}
}
