/*
 * Button command whose press handling only runs the base ButtonCommand behaviour.
 */
using UnityEngine;
using IAP;

public class SocialShareCommand : ButtonCommand
{
	
	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
	}
}
