using UnityEngine;

/// <summary>
/// State control that keeps only the object of the current state active: stateObjects[0] belongs
/// to minState, the next one to minState + 1, and so on.
/// </summary>
public class EnablingStateControll : StateControll
{
    public GameObject[] stateObjects;

    protected override void OnStateChange()
    {
        if (stateObjects != null)
        {
            for (int i = 0; i < stateObjects.Length; i++)
            {
                if (stateObjects[i] != null)
                {
                    stateObjects[i].SetActive(i == State - minState);
                }
            }
        }
        base.OnStateChange();
    }
}
