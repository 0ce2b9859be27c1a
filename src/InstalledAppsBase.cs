/*
 * Lazy singleton tracking which of a fixed list of app IDs are not installed.
 * HandleCheckAppsInstalledEvent takes the IDs reported installed and logs them. It then rebuilds
 * notInstalledIDs from the checked IDs absent from that report. IsAppInstalled returns false only
 * for IDs in that list, so before any report every listed ID counts as missing and any unlisted ID
 * as installed.
 */
using System;
using System.Linq;

using UnityEngine;

public class InstalledAppsBase {
	private static InstalledAppsBase instance;
	public static InstalledAppsBase Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new InstalledAppsBase ();
			}
			
			return instance;
		}
	}
	
	private string[] notInstalledIDs = new string[]{"705114110","732814357","750902893","696583035","732804730","722231117","664619960"};
	
	
	public string[] NotInstalledIDs {
		get {
			return notInstalledIDs;
		}
		
	}
	
	private string[] idsToCheck = 
	{"705114110","732814357","750902893","696583035","732804730","722231117","664619960"};
	
	
	public void InitIDList()
	{
	}
	
	
	void HandleCheckAppsInstalledEvent (string[] value)
	{
		string diagn = "";
		
		try
		{
			diagn = "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!received values:\n";
			for(int i2=0; i2 < value.Length; i2++)
			{
				diagn += value[i2] + "\n";
			}
			Debug.Log(diagn);
			
			// Sized as the checked count minus the reported count: 7 checked and 2 reported gives
			// 5 slots, filled in order by k below.
			notInstalledIDs = new string[idsToCheck.Length - value.Length];
			
			int k = 0;
			for(int i=0; i < idsToCheck.Length; i++)
			{
				if(value.Contains(idsToCheck[i]))
				{}
				else
				{
					notInstalledIDs[k] = idsToCheck[i];
					k++;
				}
				
			}
			
			
			if(notInstalledIDs.Length == 0)
			{
				Debug.Log("NOT INSTALLED EMPTY");
			}
			
			diagn = "processed values:\n";
			
			for(int i2=0; i2 < NotInstalledIDs.Length; i2++)
			{
				diagn += NotInstalledIDs[i2] + "\n";
			}
			Debug.Log(diagn);
			
		}
		catch(Exception e)
		{
			Debug.Log("[ InstAppBase ] >>> : "+e.Message);
		}
		finally
		{
		}
	}
	
	/// <summary>
	/// Linear scan of the current not-installed list; no match means installed.
	/// </summary>
	public bool IsAppInstalled(string appID)
	{
		for(int i = 0; i < NotInstalledIDs.Length; i++)
		{
			if(NotInstalledIDs[i] == appID)
				return false;
		}
		return true;
	}
	
	public InstalledAppsBase() { }
}
