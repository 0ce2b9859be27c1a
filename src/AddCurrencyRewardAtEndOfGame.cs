using IAP;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.GameConfiguration;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using UnityEngine;

/// <summary>
/// Gives coins at level end for stars gained beyond the best earlier result, using the level's
/// "reward" parameter.
/// </summary>
public class AddCurrencyRewardAtEndOfGame : MonoBehaviour
{
	private int startStarCount;

	private int endStarCount;

	private int rewardValue;

	private object tmp;

	private GameMode gameMode;

	private GameDifficulty gameDifficulty;

	private VehicleType vehicleType;

	private string levelName;

	public GameObject notEarnedGoldYetObject;

	public GameObject doubleRewardButton;

	private ConditionalButton doubleRewardConditionalButton;

	private static AddCurrencyRewardAtEndOfGame instance;

	public System.Action<int, bool> CurrencyRewardCalculated;

	public static AddCurrencyRewardAtEndOfGame Instance
	{
		get
		{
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
		// GameManager.Instance must exist when this awakes or the subscription throws.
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
		// Without a "reward" parameter tmp stays unset and HandleGameFinished gives nothing.
		if (!GameConfigDataManager.Instance.Config.TryGetCustomParameter(gameMode, levelName, "reward", out tmp))
		{
			return;
		}
		if (notEarnedGoldYetObject != null)
		{
			notEarnedGoldYetObject.SetActive(false);
		}
		string[] levelList = LevelDataManager.Instance.GetLevelList(gameMode);
		if (levelList == null)
		{
			// No level list counts as already at three stars, so no reward is paid.
			startStarCount = 3;
			return;
		}
		System.Collections.Generic.List<LevelScoreData> list = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicleType);
		int num = -1;
		for (int i = 0; i < levelList.Length; i++)
		{
			if (levelList[i] == levelName)
			{
				num = i;
				break;
			}
		}
		if (num != -1)
		{
			// Assumes the score list is indexed like the level list for this mode.
			startStarCount = list[num].StarCount;
		}
	}

	private void Update()
	{
	}

	private void HandleGameFinished()
	{
		UnityEngine.Debug.Log("dasdsdasdassssadsadasdsadasdqe");
		// tmp keeps a value from an earlier level if a later level has no reward parameter, since
		// the failed lookup does not clear it here.
		if (tmp != null)
		{
			UnityEngine.Debug.Log("10000000000000293120391230123");
			int num = CalculateRewardValue();
			if (num > 0)
			{
				PlayerPrefs.SetInt(Gemm.totalCoins, PlayerPrefs.GetInt(Gemm.totalCoins) + num);
				UpdateCoinsNum();
			}
			// The "not earned yet" hint shows only when three stars were neither held before nor
			// reached now.
			if (endStarCount < 3 && startStarCount < 3 && notEarnedGoldYetObject != null)
			{
				notEarnedGoldYetObject.SetActive(true);
			}
			if (doubleRewardButton != null)
			{
				doubleRewardButton.SetActive(num > 0);
			}
			if (startStarCount < 3)
			{
				OnCurrencyRewardCalculated(num, alreadyMax: false);
				return;
			}
			UnityEngine.Debug.Log("asdsadsadsadaswq");
			OnCurrencyRewardCalculated(num, alreadyMax: true);
		}
	}

	public void UpdateCoinsNum()
	{
		totalNum.text = PlayerPrefs.GetInt(Gemm.totalCoins).ToString();
	}

	private void HandleVideoWatched(Button obj)
	{
		if (doubleRewardButton != null)
		{
			doubleRewardButton.SetActive(value: false);
		}
		int num = CalculateRewardValue();
		if (num > 0)
		{
			StoreManager.Instance.SetCurrencyCount(StoreManager.Instance.CurrencyCount + num);
			// Coins already paid at game end plus this second payment make twice the reward, which
			// is the amount reported.
			OnCurrencyRewardCalculated(2 * num, alreadyMax: false);
		}
	}

	private int CalculateRewardValue()
	{
		int num = 0;
		endStarCount = GameManager.Instance.Score.StarCount;
		// Pays only when GameResult is 0, stars improved and the level was not already at three
		// stars.
		if ((int)GameManager.Instance.GameResult == 0 && endStarCount - startStarCount > 0 && startStarCount < 3)
		{
			// Each new star is worth a quarter of the reward, and reaching three adds another
			// quarter; from 1 to 3 stars with reward 100 gives 50 + 25 = 75.
			num = (int)((int)tmp * ((endStarCount - startStarCount) * 0.25f));
			if (endStarCount == 3)
			{
				num += (int)((int)tmp * 0.25f);
			}
			return num;
		}
		return 0;
	}

	public void AddCoinsDouble()
	{
		int num = CalculateRewardValue();
		// Reads the stars again, so this must run while the finished level's score is still
		// current.
		int value = PlayerPrefs.GetInt(Gemm.totalCoins) + num;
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
		addCoinsNum = CalculateRewardValue();
		UnityEngine.Debug.Log(addCoinsNum);
		int num = PlayerPrefs.GetInt(Gemm.totalCoins);
		if (addCoinsNum != 0)
		{
			AudioManager.Instance.Play(Sound.Coins);
			addCoinsNum--;
			num++;
			UnityEngine.Debug.Log(num);
			totalNum.text = num.ToString();
		}
		else
		{
			enableanim = false;
		}
	}
}
