/*
 * Wraps a room result and parses the status string into a GP_GamesStatusCodes value; text that is
 * not numeric makes Convert.ToInt32 throw.
 */
using UnityEngine;
using System;

public class GP_RTM_Result{

	public GP_GamesStatusCodes 	_status;
	public string 				_roomId;

	public GP_GamesStatusCodes status{ get{return _status;}}
	public string roomId{ get{return _roomId;}}

	public GP_RTM_Result(string r_status, string r_roomId)
	{
		_status = (GP_GamesStatusCodes) Convert.ToInt32(r_status);
		_roomId = r_roomId;
	}
}
