/*
 * A button press asks StoreManager to use the configured game item.
 */
using UnityEngine;
using IAP;

public class UseGameItemCommand : ButtonCommand {
    public GameItemID itemID;

    protected override void HandlePressed (Button button) {
        base.HandlePressed (button);
        StoreManager.Instance.UseGameItem(this.itemID);
    }
}
