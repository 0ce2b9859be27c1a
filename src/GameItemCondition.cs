/*
 * Button condition that is met when the store holds more than zero of the configured game item.
 */
using UnityEngine;
using IAP;

public class GameItemCondition : ButtonCondition
{
	public GameItemID itemID;
	
	public override bool IsFullfiled()
	{
		if (StoreManager.Instance.GetGameItemCount(itemID) > 0)
		{
			return true;
		}
		return false;
	}
}
