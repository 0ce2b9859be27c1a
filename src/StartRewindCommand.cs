/*
 * Button command that, after the base press handling, calls GameStateRecorder's StartRewind.
 */
using UnityEngine;
using ParkingGame;



using Polenter.Serialization;

public class StartRewindCommand : ButtonCommand {
	protected override void HandlePressed (Button button)
	{
		base.HandlePressed (button);
		GameStateRecorder.Instance.StartRewind();
	}
}
