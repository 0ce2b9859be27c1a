/*
 * Keeps game values in two in-memory dictionaries and routes every SetX and GetX call to one of
 * them by offLineMode. The local one is saved as JSON in PlayerPrefs under "AndroidSave", and the
 * online one is serialized to bytes for the cloud. The static constructor loads the local copy and
 * its "lastSave" time. HendleLogIn merges the two after a cloud load, keeping the newer copy by
 * "lastSave", and then switches to online mode. Synchronize stamps the current time, mirrors
 * online data into the local copy, writes PlayerPrefs, and starts a cloud save or marks one as
 * queued.
 */
using System.Collections.Generic;
using MiniJSON;
using System;
using UnityEngine;
using System.Linq;





public static class AndroidSave{
	/// <summary>
	/// Set only by HendleLogIn; until then Synchronize neither stamps the local copy nor saves
	/// online.
	/// </summary>
	static private bool alreadyDownloadFromCloud=false;
	static private bool isCloudSaveWorking=false;
	static private bool isNextSyncInQueue=false;
	/// <summary>
	/// Starts true, so all reads and writes use the local dictionary until HendleLogIn clears it.
	/// </summary>
	static private bool offLineMode=true;
	static private string SaveName="cloudsave";
	static private bool isLoadingFromCloud=false;
	static private string accName=String.Empty;
	static private DateTime lastSave;
	static private Dictionary<string,object> onLineDict= new Dictionary<string, object>() ;
	static private Dictionary<string,object> offLineDict= new Dictionary<string, object>() ;
	static public bool isAvalible=true;
	static AndroidSave(){
		PrefsLoad ();
		accName = PlayerPrefs.GetString("accName",String.Empty);
		// A missing or unparsable stored time falls back to tick zero, so any online save with a
		// valid time compares as newer.
		if (!DateTime.TryParse((offLineDict.ContainsKey("lastSave"))? offLineDict["lastSave"].ToString():string.Empty,out lastSave))
			lastSave = new DateTime(0);
	}

	static private void HendleLogIn(){
		// With no account name, a non-empty online dictionary replaces the local copy; an empty
		// one is filled from the local copy.
		if	(accName== string.Empty ){
			PlayerPrefs.SetString("accName",accName);
			if (onLineDict.Count == 0){
				onLineDict = offLineDict.ToDictionary(entry => entry.Key,
					entry => entry.Value);
			}
			else
			{
				offLineDict.Clear();
				offLineDict = onLineDict.ToDictionary(entry => entry.Key,
					entry => entry.Value);
			}
		} 
		else{
			if (onLineDict.Count == 0){
				onLineDict = offLineDict.ToDictionary(entry => entry.Key,
					entry => entry.Value);
			}else
			{
				try
				{
					DateTime onLineSave;
					// A failed parse leaves onLineSave at DateTime.MinValue, so the local copy
					// wins; a missing "lastSave" key throws and is handled by the catch below.
					DateTime.TryParse(onLineDict["lastSave"].ToString(),out onLineSave);
					
					// Ties go to the local copy: for example, local 10:00 against online 09:00
					// gives a positive CompareTo, so online is overwritten by a copy of local.
					if (lastSave.CompareTo(onLineSave)>=0)
					{
						onLineDict = offLineDict.ToDictionary(entry => entry.Key,
							entry => entry.Value);
					}
					else
					{
						offLineDict = onLineDict.ToDictionary(entry => entry.Key,
							entry => entry.Value);
					}
				}
				catch(Exception e)
				{
					Debug.LogError("Save corrupted "+e.Message);
					onLineDict = offLineDict.ToDictionary(entry => entry.Key,
						entry => entry.Value);
				}
			}
		}

		// From here on, setters and getters use onLineDict and Synchronize can save to the cloud.
		alreadyDownloadFromCloud=true;
		isLoadingFromCloud=false;
		offLineMode=false;
		LoadComplite();

	}
	//Setters
	private static void PrefsLoad(){
		if(PlayerPrefs.GetString("AndroidSave","null")!="null"){
			offLineDict=Json.Deserialize(PlayerPrefs.GetString("AndroidSave")) as Dictionary<string,object>;
			LoadComplite ();
		}
	}
	private static void OffLineSaveGame() {
		
	}
	public static void LoadFromCloud(){
	}
	private static void StartLoadFromCloud(){
		try {
		} catch(Exception)
		{
			HandleLoadCloudSaveFail();
		}
	}
	
	private static void HandleLoadCloudSaveSuccess(byte[] cloudData){
		if (cloudData!=null )
		{
			// An empty payload means there is no cloud data, so the merge runs with the current
			// online dictionary.
			if(cloudData.Length == 0)
				HendleLogIn();
			else
			try
			{
				handleLoadCloud(cloudData);
			}
			catch (Exception e)
			{
				Debug.LogError("##CLOUD: LoadFromCloudEndSuccess Process data error! " + e.Message);
			}
		}
		else
		{
			Debug.LogError("Error when download data from Cloud!!!");
		}
		
		
	}
	
	private static void handleLoadCloud(byte[] cloudData)
	{
		onLineDict =Json.Deserialize(SomeUtils.GetString(cloudData)) as Dictionary<string,object>;
		HendleLogIn();
		
	}
	
	
	// Fail callback
	private static void HandleLoadCloudSaveFail()
	{
		Debug.LogError ("##CLOUD: LoadFromCloud HandleLoadCloudSaveFail");
		isLoadingFromCloud = false;
		
	}
	
	public static void CloudSave(){
		// Skipped on Amazon builds; isCloudSaveWorking stays set until a save callback clears it,
		// and while it is set Synchronize queues the save instead.
		if(!PluginManager.isAmazonBuild()) // did not implement for amazon version
		{

			try
			{
				isCloudSaveWorking = true;
				
			}
			catch (Exception e)
			{
				isCloudSaveWorking = false;
				Debug.LogError("##CLOUD: CloudSave error! " + e.Message);
			}
		
		}

	}
	// Fail callback
	private static void HandleSaveCloudSaveFail()
	{
		isCloudSaveWorking = false;
	}
	
	// Success callback
	private static void HandleSaveCloudSaveSuccess()
	{
		isCloudSaveWorking = false;
		
	}
	private static void HandleSecondCloudSave()
	{
		CloudSave();
		isNextSyncInQueue = false;
	}
	
	
	
	private static byte[] handleSaveCloud()
	{

		string toSave = MiniJSON.Json.Serialize(onLineDict);
		return SomeUtils.GetBytes(toSave);

	}
	
	private static string handleSavePrefs()
	{
		
		string toSave = Json.Serialize(offLineDict);
		return toSave;
		
	}
	
	private static void LoadComplite(){
	}	

	/// <summary>
	/// Writes go to whichever dictionary is active; nothing is persisted until Synchronize.
	/// </summary>
	public static void SetInt(string key, int value){
		if (offLineMode)
			offLineDict[key]=value;
		else
			onLineDict[key]=value;
	}
	public static void SetString(string key,string value){
		if (offLineMode)
			offLineDict[key]=value;
		else
			onLineDict[key]=value;
	}
	public static void SetFloat(string key, float value){
		if (offLineMode)
			offLineDict[key]=value;
		else
			onLineDict[key]=value;
	}
	public static void RemoveKey(string key){
		// Acts only in offline mode, removing the key from the local dictionary, or from the
		// online one if the local dictionary lacks it.
		if (offLineMode)
		{
			if (offLineDict.ContainsKey(key))
			{
				offLineDict.Remove(key);
			}else if (onLineDict.ContainsKey(key))
			{
				onLineDict.Remove(key);
			}
		}
	}
	//Getters
	public static int GetInt(string key, int defaultValue){
		// Values are parsed from their ToString text, so a missing key, a null value or text such
		// as "abc" all return defaultValue.
		try {
			if (offLineMode)
				return int.Parse(offLineDict[key].ToString());
			else
				return int.Parse (onLineDict [key].ToString ());
		}
		catch (KeyNotFoundException){
			return defaultValue;
		}
		catch (Exception ) 
		{
			return defaultValue;
		}
	}
	public static string GetString(string key, string defaultValue){
		try{
			if (offLineMode)
				return offLineDict[key].ToString();
			else
				return onLineDict[key].ToString();
		}
		catch (KeyNotFoundException){
			return defaultValue;
		}
		catch (Exception ) 
		{
			return defaultValue;
		}
	}
	public static float GetFloat(string key, float defaultValue){
		try{
			if (offLineMode)
				return float.Parse(offLineDict[key].ToString());
			else
				return float.Parse(onLineDict[key].ToString());
		}
		catch (KeyNotFoundException){
			return defaultValue;
		}
		catch (Exception ) 
		{
			return defaultValue;
		}
	}

	//Synchronize
	public static void Synchronize(){
		// In offline mode the time is stamped only after a cloud load, but the local copy is
		// always written.
		if (offLineMode)
		{
			if (alreadyDownloadFromCloud) {
				lastSave=DateTime.Now;
				offLineDict["lastSave"]=lastSave.ToString();
			}
			PrefsSave();
		}
		else
		{
			if(alreadyDownloadFromCloud==false) return;
			else {
			
			// With no cloud save running, the online data is stamped, copied to the local
			// dictionary and uploaded. Otherwise the local copy is stamped and isNextSyncInQueue
			// records that another save is due.
			if (!isCloudSaveWorking)
			{

					lastSave=DateTime.Now;
					onLineDict ["lastSave"] = lastSave.ToString ();
					offLineDict = onLineDict.ToDictionary(entry => entry.Key,
					                                      entry => entry.Value);
					CloudSave ();
				} else {
			
					offLineDict = onLineDict.ToDictionary (entry => entry.Key,
					                                      entry => entry.Value);
					lastSave = DateTime.Now;
					offLineDict ["lastSave"] = lastSave.ToString ();
					
					isNextSyncInQueue = true;
				}
				// Runs in both branches, so PlayerPrefs holds the latest data whatever happens to
				// the cloud save.
				PrefsSave ();
			}

		}
	}
	static void PrefsSave(){
		
		PlayerPrefs.SetString("AndroidSave",handleSavePrefs());
	}
	/// <summary>
	/// Clears memory only; PlayerPrefs keeps the old JSON until the next Synchronize.
	/// </summary>
	public static void ResetAllValues(){
		offLineDict.Clear();
		onLineDict.Clear();
	}
}
