/*
 * Static entry points for scheduling local notifications on given weekdays at an hour and minute.
 * A day-name string is first parsed into a DayOfWeek array. The call is then forwarded to an
 * instance method on a single component, which is created on first use on a new GameObject.
 */
using System;
using UnityEngine;

public partial class NotificationWithQuotes : MonoBehaviour
{
	private static NotificationWithQuotes instance;
	
	/// <summary>
	/// Creates the GameObject and component on first access and reuses them afterwards. Unity's
	/// overloaded == also treats a destroyed instance as null, so a new one is made after
	/// destruction.
	/// </summary>
	private static NotificationWithQuotes Instance
	{
		get
		{
			if (instance == null)
			{
				var go = new GameObject("NotificationWithQuotes");
				instance = go.AddComponent<NotificationWithQuotes>();
			}

			return instance;
		}
	}

    public static void ClearNotifications()
    {
    }

    public static void SetLocalNotifWithDifferentText(string days, int hours, int minutes)
    {
        SetLocalNotifWithDifferentText(SetDays(days), hours, minutes);
    }

    public static void SetLocalNotifWithDifferentText(DayOfWeek[] days, int hours, int minutes)
    {
        Instance.setLocalNotifWithDifferentText(days, hours, minutes);
    }


    private void setLocalNotifWithDifferentText(DayOfWeek[] days, int hours, int minutes)
    {
    }

    /// <summary>
    /// Reads a list of day names such as "mon;wed,fri"; names that are not recognised are skipped.
    /// </summary>
    static DayOfWeek[] SetDays(string days)
    {
        // Tokens are split on semicolons, commas or spaces, and only exact lowercase three-letter
        // names match, so "Mon" or "monday" is skipped. Example: "mon;wed,mon fri" yields Monday,
        // Wednesday, Friday in first-seen order. Null or empty input yields an empty array.
        var result = new System.Collections.Generic.List<DayOfWeek>();
        if (days != null)
        {
            foreach (string day in days.Split(new char[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DayOfWeek dayOfWeek;
                if (TryStringToDayOfWeek(day.Trim(), out dayOfWeek) && !result.Contains(dayOfWeek))
                {
                    result.Add(dayOfWeek);
                }
            }
        }
        return result.ToArray();
    }

    static bool TryStringToDayOfWeek(string day, out DayOfWeek dayOfWeek)
    {
        if (day == "mon")
        {
            dayOfWeek = DayOfWeek.Monday;
            return true;
        }
        else if (day == "tue")
        {
            dayOfWeek = DayOfWeek.Tuesday;
            return true;
        }
        else if (day == "wed")
        {
            dayOfWeek = DayOfWeek.Wednesday;
            return true;
        }
        else if (day == "thu")
        {
            dayOfWeek = DayOfWeek.Thursday;
            return true;
        }
        else if (day == "fri")
        {
            dayOfWeek = DayOfWeek.Friday;
            return true;
        }
        else if (day == "sat")
        {
            dayOfWeek = DayOfWeek.Saturday;
            return true;
        }
        else if (day == "sun")
        {
            dayOfWeek = DayOfWeek.Sunday;
            return true;
        }
            // The out value on failure is Friday; SetDays ignores it because it checks the return
            // value first.
            dayOfWeek = DayOfWeek.Friday;
        return false;
    }
}
