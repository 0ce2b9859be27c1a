/*
 * Button command that, after base handling, activates ShopManage._instance.shopButton.
 */
using UnityEngine;

public class OpenshopBtn : ButtonCommand {
	protected override void HandlePressed(Button button)
	{
		base.HandlePressed (button);
		ShopManage._instance.shopButton.SetActive(true);
	}
}
