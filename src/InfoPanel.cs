/*
 * Fills a vehicle stats panel: LoadCarInfo finds the entry for a vehicle type and difficulty, and
 * ApplyInfo writes its numbers with unit labels into sprite font fields.
 */
using System;
using System.Linq;
using UnityEngine;

public class InfoPanel : MonoBehaviour
{
	[Serializable]
	public class VehicleInfo
	{
		public GameDifficulty gameMode;

		public VehicleType carType;

		public float speed;

		public string steering;

		public float length;

		public float weight;

		public float axles;
	}

	[Serializable]
	public class Units
	{
		public string speed = "mph";

		public string weight = "tn";

		public string length = "m";
	}

	[Serializable]
	public class InputFields
	{
		public exSpriteFont speed;

		public exSpriteFont steering;

		public exSpriteFont axles;

		public exSpriteFont weight;

		public exSpriteFont lenght;
	}

	public InputFields inputFields;

	public Units units;

	public VehicleType previewCarType;

	public VehicleInfo[] vehicleInfos;

	public void LoadCarInfo(VehicleType type, GameDifficulty mode)
	{
		previewCarType = type;
		// The first entry matching both type and mode is used; with none, the fields keep their
		// old text though previewCarType is already updated.
		VehicleInfo vehicleInfo = vehicleInfos.FirstOrDefault((VehicleInfo x) => x.carType == type && x.gameMode == mode);
		if (vehicleInfo != null)
		{
			ApplyInfo(vehicleInfo);
		}
		else
		{
			Debug.Log("INFO NOT FOUND");
		}
	}

	private void ApplyInfo(VehicleInfo info)
	{
		// Each unit label follows its number with no space between them.
		inputFields.speed.text = info.speed + units.speed;
		inputFields.steering.text = info.steering;
		// Axle count is shown without a unit label.
		inputFields.axles.text = info.axles.ToString();
		inputFields.weight.text = info.weight + units.weight;
		inputFields.lenght.text = info.length + units.length;
	}
}
