/*
 * Button command that adds a number of one store item to the player's stock when pressed. The
 * number starts from the inspector value and is replaced by a remote parameter once application
 * initialization has finished, whether that happened before Awake or later.
 */
using UnityEngine;

public class AddGameItemCommand : ButtonCommand
{
    public IAP.GameItemID itemID;
    public int itemCount = 1;

	protected override void Awake()
	{
		base.Awake();
        if (ApplicationInitialization.IsInitialized)
        {
            CheckRemoteCount();
        }
        else
        {
            ApplicationInitialization.InitializedEvent += HandleInit;
        }
    }

	protected override void OnDestroy()
	{
		ApplicationInitialization.InitializedEvent -= HandleInit;
    }
	
	void HandleInit()
	{
		ApplicationInitialization.InitializedEvent -= HandleInit;
		CheckRemoteCount();
    }

    void CheckRemoteCount()
    {
        // The key is the enum name VIDEO_AD_ITEM_COUNT_ followed by the item ID in upper case, and
        // 1 is used when the parameter gives no value.
        itemCount = PluginManagerUtil.GetRemoteParameterInt(RemoteParamName.VIDEO_AD_ITEM_COUNT_.ToString() + itemID.ToString().ToUpper(), 1);
    }

	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);

        IAP.StoreManager.Instance.AddGameItems(itemID, itemCount);
	}
}
