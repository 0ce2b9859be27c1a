/*
 * Shows the currency cost of one store item on a Label, updating the text on Awake, whenever
 * ItemID is set, and on Refresh.
 */
using UnityEngine;

public class DisplayIAPCurrencyCost : MonoBehaviour 
{
	// Use this for initialization
	void Awake () 
	{
		if(label == null)
			label = GetComponent<Label>();
		
		SetLabel();
	}
	
	
	private void SetLabel()
	{
		label.Text = IAP.StoreManager.Instance.GetItemCurrencyCost(itemID).ToString();
	}
	
	public IAP.IAPItemID ItemID
	{
		set
		{
			itemID = value;
			
			SetLabel();
		}
		get
		{
			return itemID;
		}
	}
	
	public void Refresh()
	{
		SetLabel();
	}
	
	public Label label;
	public IAP.IAPItemID itemID;
}
