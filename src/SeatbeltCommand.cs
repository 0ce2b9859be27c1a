/*
 * Button command that fastens the car's seatbelts and awards one Seatbelt comfort point if that
 * bonus has not been granted yet. The car reference is set only when GameManager raises
 * VehicleLoaded.
 */
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using UnityEngine;

public class SeatbeltCommand : ButtonCommand {

    
    
	private Car _car;
	
	void Start ()
	{
	    ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded +=Init;

   }
    void Init ()
    {
	    _car = (Car) ParkingGame.Gameplay.GameManager.Instance.Vehicle;

	    
	}

	
	protected override void HandlePressed (Button button)
	{
	   // Pressing again once the belts are on does nothing.
	   if (!_car.Seatbelts)
        {
            if(!ParkingGame.Scoring.ComfortPoints.Instance.SeatbeltBonusGranted)
                ParkingGame.Scoring.ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Seatbelt,1);
            _car.Seatbelts = true;
        }
   
	}
}
