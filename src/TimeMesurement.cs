/*
 * Static timing helper. Log splits the real time since startup into hours, minutes and seconds,
 * and stores the time of the call in lastTime.
 */
using UnityEngine;

public class TimeMesurement : MonoBehaviour 
{	
	private static float lastTime = -1;

	public static void Log(string momentInfo)
	{
		if (lastTime == -1) lastTime = Time.realtimeSinceStartup;
		float totalTime = Time.realtimeSinceStartup;
		// E.g. 3725 s gives minutes (3725-5)/60 = 62 and leaves totalTime at 5; hours is then
		// (62-2)/60 = 1 and minutes becomes 2.
		float minutes = (totalTime - totalTime%60.0f)/60.0f;
		totalTime -= minutes*60;
		float hours = (minutes - minutes%60.0f)/60.0f;
		minutes -= hours*60;
		lastTime = Time.realtimeSinceStartup;
	}
}
