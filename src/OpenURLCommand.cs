/*
 * On press, runs the base button handling and then opens the url field with its surrounding
 * whitespace trimmed.
 */
using UnityEngine;
using ParkingGame;


public class OpenURLCommand : ButtonCommand
{
    public string url;

    protected override void HandlePressed(Button button)
    {
        base.HandlePressed(button);
        Application.OpenURL( url.Trim());
    }
}
