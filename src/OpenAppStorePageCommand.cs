/*
 * On press, runs the base button handling, logs, and stores 1 under WasAppRated in PlayerPrefs.
 */
using ParkingGame;
using UnityEngine;

public class OpenAppStorePageCommand : ButtonCommand
{
	protected override void HandlePressed (Button button)
	{
		base.HandlePressed (button);

        print("OpenAppStorePageCommand");

		PlayerPrefs.SetInt(PrefNamesInt.WasAppRated.ToString(), 1);
	}
}
