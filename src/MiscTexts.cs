/*
 * Keeps fixed player-facing strings in one static class: a local notification for absent players,
 * a city-exit warning, and social share text with its mail title.
 */
using UnityEngine;

public static class MiscTexts {
	public readonly static string localNotificationAwayMessage = "Hey driver, we haven't seen you in the city for a while. The wheels are getting dusty - could do with a quick spin!";	
	public readonly static string levelEndZoneWarning = "YOU ARE LEAVING THE CITY!\nTURN BACK";
	public readonly static string socialShareMessage = "I'm A Parking God! You might be too, check out this AWESOME FREE NEW Parking Simulator Game & try to beat my Score!";
	public readonly static string socialMailTitle = "I'm A Parking God!";
}
