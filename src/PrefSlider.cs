 /*
  * Binds an ElementsBar on the same object to a float in remote prefs. The value is loaded on
  * Start with a 0.5 default, and each bar change is written back. Subclasses can override the key,
  * and an empty key turns off saving.
  */
 using UnityEngine;

public class PrefSlider : MonoBehaviour
{
    public PrefNames pref;

    protected virtual string PrefName
    {
        get
        {
            return pref.ToString();
        }
    }

    private ElementsBar bar;

    protected virtual void Start()
    {
        bar = GetComponent<ElementsBar>();
        bar.ValueChange += UpdatePrefValue;
        bar.Value = PluginAgents.RemotePrefsAgent.GetFloat(PrefName, 0.5f);
    }

    protected virtual void UpdatePrefValue(float val)
    {
        if (!string.IsNullOrEmpty(PrefName))
        {
            PluginAgents.RemotePrefsAgent.SetFloat(PrefName, val);
        }
    }
}
