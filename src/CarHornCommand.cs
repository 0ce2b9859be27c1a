/*
 * Plays the current vehicle's horn on a button press, treating the vehicle as a Car, and does
 * nothing without a vehicle.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class CarHornCommand : ButtonCommand {

    protected override void HandlePressed(Button button) {
        if(GameManager.Instance.Vehicle != null) {
            Car car = (Car)GameManager.Instance.Vehicle;
            car.SoundController.CarHornSource.Play();
        }
    }
}
