/*
 * On click, calls MethodName on the Reciver object via SendMessage, without requiring any
 * receiver.
 */
using UnityEngine;
using System;

public class SASendMessageOnClick : SAOnClickAction {
	
	public GameObject Reciver;
	public String MethodName;
	
	protected override void OnClick () {
		
		Reciver.SendMessage(MethodName, SendMessageOptions.DontRequireReceiver);	
	}
}
