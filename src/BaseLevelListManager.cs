/*
 * Drives a paged grid of level buttons for the game mode, difficulty and vehicle held in the level
 * settings. On start it waits for application initialization. It then sizes a pool of button
 * instances to the largest level count over every mode, difficulty and vehicle combination, builds
 * the list, and subscribes to unlock, difficulty, purchase, game-finished and remote-prefs events.
 * Each of those events rebuilds the list: it hides the pooled buttons, clears the base list and
 * re-runs Init, which re-reads the settings and moves to the page holding the first locked level.
 * Subclasses turn a level name, a pooled button and its score data into a list element.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Scoring;
using ParkingGame.Levels;
using ParkingGame.Gameplay;
using Settings;

public abstract class BaseLevelListManager <T> : GridListManager where T : Button, ILevelButton
{
	#region Variables & properties
	/// <summary>
	/// Pooled buttons reused across rebuilds; in CreateElementsForList, the button at index i backs
	/// level i.
	/// </summary>
	public List<T> listElements = new List<T>();
	/// <summary>
	/// Prefab cloned into the pool; its bounds also serve as the cell size while the pool is empty.
	/// </summary>
	public BoundsObject listElement;
	
	/// <summary>
	/// Copied from the settings in Init; every score query uses these copies until the next
	/// rebuild.
	/// </summary>
	GameMode gameMode;
	GameDifficulty gameDifficulty;
	VehicleType vehicleType;
	
	/// <summary>
	/// Largest level count seen by LoadLevelData; it only grows, so the pool can serve whichever
	/// combination is selected.
	/// </summary>
	int maxElementCount;
	#endregion

	#region Unity Event Handler
	protected override void Start()
	{
        // Subscribed before the initialization check, so a remote-prefs load triggers a
        // cache-clearing refresh on both paths.
        PluginAgents.RemotePrefsAgent.RemotePrefsLoadedHandler += UpdateListWithClearedCache;

        if (ApplicationInitialization.IsInitialized)
        {
            InitList();
        }
        else
        {
            // Deferred start; the handler unsubscribes itself, so InitList runs once.
            ApplicationInitialization.InitializedEvent += HandleApplicationInitialized;
        }
	}

	protected virtual void OnDestroy()
	{
        PluginAgents.RemotePrefsAgent.RemotePrefsLoadedHandler -= UpdateListWithClearedCache;

        GameSettings.Instance.levelSettings.GameDifficultyChanged -= HandleGameSettingsInstancelevelSettingsGameDifficultyChanged;

        if (LevelScoreDataManager.Instance != null)
        {
            LevelScoreDataManager.Instance.AllLevelsUnlocked -= HandleAllLevelsUnlocked;
            LevelScoreDataManager.Instance.LevelUnlocked -= HandleLevelUnlocked;
        }     
	
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameFinished -= UpdateList;
        }

        CurrencyMenus.CurrencyPackContainingSpecificGarageVehicleBought -= HandleVehicleBoughtFromCurrencyMenus;
        CurrencyMenus.SpecificGarageVehicleBought -= HandleVehicleBoughtFromCurrencyMenus;
    }
	#endregion
	#region Initialization
	protected virtual void InitList()
    {
        LevelScoreDataManager.Instance.AllLevelsUnlocked += HandleAllLevelsUnlocked;
        LevelScoreDataManager.Instance.LevelUnlocked += HandleLevelUnlocked;

        // Order matters: the counts must be gathered before the pool is created, and the pool must
        // exist before Init builds elements that index into it.
        UpdateAllLevelData();
        InstantiateElementPool();
        Init();

        GameSettings.Instance.levelSettings.GameDifficultyChanged += HandleGameSettingsInstancelevelSettingsGameDifficultyChanged;

        CurrencyMenus.CurrencyPackContainingSpecificGarageVehicleBought += HandleVehicleBoughtFromCurrencyMenus;
        CurrencyMenus.SpecificGarageVehicleBought += HandleVehicleBoughtFromCurrencyMenus;

        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameFinished += UpdateList;
        }
    }
    #endregion

    #region Event Handlers
    private void HandleApplicationInitialized()
    {
        // Removed before InitList so a later InitializedEvent doesn't build the list a second
        // time.
        ApplicationInitialization.InitializedEvent -= HandleApplicationInitialized;
        InitList();
    }

    private void HandleLevelUnlocked(GameMode mode, GameDifficulty difficulty, VehicleType vehicle, int levelIndex)
    {
        UpdateAllLevelData();
        ReloadList();
    }

    private void HandleAllLevelsUnlocked()
    {
        UpdateAllLevelData();
        ReloadList();
    }

    private void HandleGameSettingsInstancelevelSettingsGameDifficultyChanged(GameDifficulty difficulty)
    {
        ReloadList();

        // Reads the mode, difficulty and vehicle that the ReloadList call above has just
        // refreshed; when the combination has exactly one level, that level is loaded at once.
        List<LevelScoreData> scoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicleType);

        if (scoreData.Count == 1)
        {
            listElements[0].LoadLevel();
        }
    }

    private void HandleGameSettingsInstancelevelSettingsVehicleTypeChanged(VehicleType vehicle)
    {
        ReloadList();

        List<LevelScoreData> scoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicleType);
        Debug.Log(gameMode + ":" + vehicleType + ":" + gameDifficulty);
        if (scoreData.Count == 1)
        {
            listElements[0].LoadLevel();
        }
    }

    private void HandleVehicleBoughtFromCurrencyMenus()
    {
        ReloadList();
    }
    #endregion

    /// <summary>
    /// Clears the cached scores first, so the reload reads fresh data after remote prefs arrive.
    /// </summary>
    public void UpdateListWithClearedCache()
    {
        LevelScoreDataManager.Instance.ClearScoresCache();
        UpdateList();
    }

    public void UpdateList()
	{
		// Updates the element-count maximum for the current combination before rebuilding.
		LoadLevelData(gameMode, gameDifficulty, vehicleType);
		ReloadList();
	}
	
	public void UpdateAllLevelData()
	{
		// Visits every mode × difficulty × vehicle combination; for example, 2 modes, 3
		// difficulties and 4 vehicles give 24 score loads.
		foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
		{
			foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
			{
				foreach (VehicleType vehicle in Enum.GetValues(typeof(VehicleType)))
				{
					LoadLevelData(mode, difficulty, vehicle);
				}
			}
		}
	}
	
	public void ReloadList()
	{
		ClearList();
		Init();
	}
	
	protected override void Init()
	{
		// SetActiveElement and CreateElementsForList read these fields, so they are set before
		// base.Init and SetActiveElement run.
		gameMode = GameSettings.Instance.levelSettings.GameMode;
		gameDifficulty = GameSettings.Instance.levelSettings.GameDifficulty;
		vehicleType = GameSettings.Instance.levelSettings.VehicleType;
		
		base.Init();
		
		SetActiveElement();
	}
	
	protected virtual void SetActiveElement()
	{
		List<LevelScoreData> scoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicleType);
		if (scoreData != null)
		{
			// Starts at 1, so level 0 never picks the page. The first locked level i selects page
			// (i − 1) / capacity, the page holding the last unlocked level: with capacity 6 and
			// level 7 locked, (7 − 1) / 6 = 1, the second page.
			for (int i = 1; i < scoreData.Count; i++)
			{
				if (scoreData[i].LevelState == LevelState.Locked)
				{
					// Guards the division; with no grid or a zero capacity, the method returns
					// without changing the current page.
					if (grids.Count > 0 && grids[0].GridCapacity != 0)
					{
						int pageIndex = (i - 1) / grids[0].GridCapacity;
						list.SetCurrentElement(pageIndex, false);
					}
					return;
				}
			}
		}
		// Reached when the scores are null or no level past the first is locked.
		list.SetCurrentElement(0, false);
	}

	private void InstantiateElementPool()
	{
		for (int i = 0; i < maxElementCount; i++)
		{
			// Clones are parented under this list and stacked at its origin until the grid places
			// them.
			T component = UnityEngine.Object.Instantiate(listElement.gameObject).GetComponent<T>();
			component.transform.parent = base.transform;
			component.transform.localPosition = Vector3.zero;
			listElements.Add(component);
		}
	}
	
	private void LoadLevelData (GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType)
	{
		List<LevelScoreData> scoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicleType);
		// Keeps the running maximum; for example, counts of 10, 25 and 18 leave 25.
		maxElementCount = Mathf.Max(maxElementCount, scoreData.Count);
	}
	
	protected override GameObject[] CreateElementsForList ()
	{
		GameObject[] elements = null;

		string[] levelList = LevelDataManager.Instance.GetLevelList(gameMode);
		
		// A null level list produces no elements.
		if (levelList == null)
			return null;
		
		elements = new GameObject[levelList.Length];
		
		List<LevelScoreData> scoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicleType);
		
		if (scoreData != null)
		{	
			// Expects the pool and the score list to hold at least levelList.Length entries. Each
			// button is re-activated because ResetElements hid it.
			for (int i = 0; i < levelList.Length; i++)
			{
				listElements[i].gameObject.SetActive(true);
				elements[i] = CreateElement(levelList[i], listElements[i], scoreData[i]);	        
			}
		
			return elements;
		}
		
		return null;
	}
	
	protected abstract GameObject CreateElement (string name, T button, LevelScoreData data);
	
	protected void ResetElements()
	{
		// Returns every pooled button to this transform at the origin, hides it and removes its
		// collider from the list's events, so the next build starts from a clean pool.
		for (int i = 0; i < listElements.Count; i++)
		{
			listElements[i].transform.parent = transform;
			listElements[i].transform.localPosition = Vector3.zero;
			listElements[i].gameObject.SetActive(false);
			
			list.RemoveColliderEvents(listElements[i].observerCollider);
		}
	}
	
	protected override void ClearList ()
	{
		// The pooled buttons are reset before base.ClearList runs.
		ResetElements();
		base.ClearList();
	}
	
	protected override Bounds GetBounds ()
	{
		// Measures the first pooled button when one exists, otherwise the prefab.
		if (listElements.Count > 0)
			return listElements[0].GetComponent<BoundsObject>().Bounds;
		
		return listElement.GetComponent<BoundsObject>().Bounds;
	}
}
