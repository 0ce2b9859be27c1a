/*
 * Downloads car and trailer tuning text from a content server, caches it in static fields, and
 * applies it to the CarDynamics of the scene's car and of GameManager's trailer. The static entry
 * points go through the instance set in Awake, so a SettingsLoader must exist first. LoadCarWWW
 * fetches and caches the data, and LoadCar applies cached or passed-in data.
 */
using UnityEngine;
using System.Collections;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;

public class SettingsLoader : MonoBehaviour
{
	public static readonly string trailerAppendix = "_trailer";

	static string settingsData;
	static string settingsDataTrailer;

	private static readonly string levelURL = "http://www.game-content.example/AdManager/CarSettings/";
	private static SettingsLoader instance;

	static Car car;
	/// <summary>
	/// Found once by a scene search, then cached.
	/// </summary>
	static Car Car
	{
		get
		{
			if (car == null)
			{
				car = (Car)FindObjectOfType(typeof(Car));
			}
			return car;
		}
	}

	void Awake()
	{
		instance = this;
	}

	public string GetTrailerFileName(string name)
	{
		return name + trailerAppendix;
	}
	public static void LoadCar(string name, bool forceSettingsReload)
	{
		// Applies the cached data only when some exists and no reload is forced; otherwise it does
		// nothing.
		if (settingsData != null && !forceSettingsReload)
		{
			instance.LoadFromData();
		}
	}

	public static void LoadCar(string carData, string trailerData)
	{
		if(!string.IsNullOrEmpty(carData))
		{
			instance.LoadFromData(carData, trailerData);
		}
	}

	void LoadFromData()
	{
		LoadFromData(settingsData, settingsDataTrailer);
	}
	void LoadFromData(string carData, string trailerData)
	{

		UnityCarSettingsProcessor processor = new UnityCarSettingsProcessor();

		CarDynamics carDynamics = Car.GetComponent<CarDynamics>();
		if (carDynamics != null)
		{
			processor.LoadSetting(carData, carDynamics);
		}

		// Trailer settings are applied only when a trailer exists and trailer data was given.
		if (GameManager.Instance.Trailer != null && trailerData != null)
		{
			CarDynamics trailerDynamics = GameManager.Instance.Trailer.GetComponent<CarDynamics>();
			processor.LoadSetting(trailerData, trailerDynamics);
		}

	}


	public static void LoadCarWWW(string name, System.Action<string> downloadCallback)
	{
		instance.StartCoroutine(LoadCarSettingsWWW(name, downloadCallback));
	}
	static IEnumerator LoadCarSettingsWWW(string carName, System.Action<string> downloadCallback)
	{
		Debug.Log("START REQUEST:" + levelURL + carName + ".txt");
		WWW dataRequest = new WWW(levelURL + carName + ".txt");

		yield return dataRequest;

		WWW trailerDataRequest = null;

		// The trailer file, named after the car plus _trailer, is requested after the car file
		// finishes, and only when a trailer exists.
		if (GameManager.Instance.Trailer != null)
		{
			trailerDataRequest = new WWW(levelURL + instance.GetTrailerFileName(carName) + ".txt");
			
			yield return trailerDataRequest;
		}
		// The callback gets null on success and a message when the car file fails; a failed
		// trailer request leaves the cached trailer data unchanged.
		if (string.IsNullOrEmpty(dataRequest.error) == true)
		{
			settingsData = dataRequest.text;

			if (GameManager.Instance.Trailer != null && string.IsNullOrEmpty(trailerDataRequest.error) == true)
			{
				settingsDataTrailer = trailerDataRequest.text;
			}
			downloadCallback(null);
		}
		else
		{
			downloadCallback("CAR SETTING\nNOT FOUND");
		}
	}

}
