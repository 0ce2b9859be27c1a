/*
 * Runs the base game-mode button handling, then asks the plugin agent to launch immediately.
 */
using PluginAgents;
using UnityEngine;

public class SetGameModeAndTryStartGameCommand : SetGameModeCommand
{
	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
		CustomPluginAgent.TryImmediateLaunch();
	}
}
