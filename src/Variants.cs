/*
 * Button that shows one of several variant GameObjects, hides the rest, and points
 * gameObjectAnimation at the shown variant's animation. The index is saved to and loaded from
 * PlayerPrefs under the object's name plus the scene type.
 */
using UnityEngine;

public class Variants : ConditionalButton
{
    public GameObject[] ButtonVariants;
    public string VariantType;
    public SceneType sceneType;
    
    int index;

    public void SetVariantEnable(int VariantIndex,SceneType type)
    {
        // An index at or past the count is set to the count, which matches no element, so every
        // variant is deactivated and index is not updated.
        if (VariantIndex >= ButtonVariants.Length) VariantIndex = ButtonVariants.Length;

        for (int i = 0; i < ButtonVariants.Length; i++)
        {
            if (VariantIndex == i)
			{
				ButtonVariants[i].SetActive(true);
                if (ButtonVariants[i].GetComponent<GameObjectAnimation>() != null)
                {
                    // Assigns to the inherited field when the first ConditionalButton found here
                    // is inactive, and otherwise to that component's field.
                    if (!GetComponent<ConditionalButton>().isActiveAndEnabled)
                    {
                        gameObjectAnimation = ButtonVariants[i].GetComponent<GameObjectAnimation>();
                    }
                    else
                    {
                        GetComponent<ConditionalButton>().gameObjectAnimation = ButtonVariants[i].GetComponent<GameObjectAnimation>();
                    }
                }
                else
                {
                    gameObjectAnimation = ButtonVariants[i].GetComponent<GameObjectAnimation>();
                }
                SendData(i);
            }
			else
			{
				ButtonVariants[i].SetActive(false);
			}
        }
        sceneType = type;
    }

    public void SendData(int variantIndex)
    {
        index = variantIndex;
    }
    public void SaveVariant(SceneType type)
	{
		PlayerPrefs.SetInt(this.name+type.ToString(),index);
    }
    public void LoadVariant(SceneType type)
    {
		// A missing key reads as 0, so the first variant is shown.
		index = PlayerPrefs.GetInt(this.name+type.ToString());
        SetVariantEnable(index,type);
	}

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
    }
    public void SendVariantDataToServer(SceneType type,string expName,int varInt)
    {
        Debug.LogError("Sended");
    }
}
