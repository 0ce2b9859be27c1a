/*
 * Shows or hides its own GameObject by whether the player owns at least requiredCount of one game
 * item; stateWithRequiredCount picks which outcome means active. It rechecks on purchase or use of
 * that item, on enable, and once application initialization completes. It subscribes to
 * InitializedEvent only if that has not happened yet.
 */
using IAP;
using UnityEngine;

public class ShowElementWithGameItemCount : MonoBehaviour
{
    public GameItemID itemID;
    public int requiredCount = 1;
    public bool stateWithRequiredCount = true;

    private void Awake()
    {
        // Subscribed in Awake, not OnEnable, so count changes still reach this object while it is
        // inactive and can reactivate it.
        StoreManager.Instance.GameItemPurchased += HandleGameItemCountChange;
        StoreManager.Instance.GameItemUsed += HandleGameItemCountChange;
        if (ApplicationInitialization.IsInitialized)
            Init();
        else
            ApplicationInitialization.InitializedEvent += Init;
    }

    private void OnEnable()
    {
        if (ApplicationInitialization.IsInitialized)
            SetState();
    }

    private void OnDestroy()
    {
        ApplicationInitialization.InitializedEvent -= Init;
        StoreManager.Instance.GameItemPurchased -= HandleGameItemCountChange;
        StoreManager.Instance.GameItemUsed -= HandleGameItemCountChange;
    }

    private void Init()
    {
        ApplicationInitialization.InitializedEvent -= Init;
        SetState();
    }

    private void HandleGameItemCountChange(GameItemID itemID)
    {
        if (itemID == this.itemID)
        {
            SetState();
        }
    }
    private void SetState()
    {
		SetState(StoreManager.Instance.GetGameItemCount(itemID) >= requiredCount);
    }

    private void SetState(bool elementState)
    {
        if (elementState)
            gameObject.SetActive(stateWithRequiredCount);
        else
            gameObject.SetActive(!stateWithRequiredCount);
    }
}
