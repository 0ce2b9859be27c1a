/// <summary>
/// Allows an action once every N requests, N being a remote parameter. The number of requests
/// since the last allowed action is kept in a pref, so the interval spans sessions.
/// </summary>
public class IntervalAction
{
    private readonly PrefNamesInt counterPref;
    private readonly RemoteParamName intervalParam;
    private readonly int startCount;

    public IntervalAction(PrefNamesInt counterPref, RemoteParamName intervalParam, int startCount)
    {
        this.counterPref = counterPref;
        this.intervalParam = intervalParam;
        this.startCount = startCount;
    }

    /// <summary>
    /// Counts this request and tells whether the action may run now. With an interval of 3 the
    /// action runs on every third request; an interval of 0 or less never allows it.
    /// </summary>
    public bool CanDoAction()
    {
        int interval = PluginManagerUtil.GetRemoteParameterInt(intervalParam.ToString(), 1);
        int count = PluginAgents.RemotePrefsAgent.GetInt(counterPref.ToString(), startCount);

        if (interval > 0 && count >= interval)
        {
            PluginAgents.RemotePrefsAgent.SetInt(counterPref.ToString(), 1);
            return true;
        }

        PluginAgents.RemotePrefsAgent.SetInt(counterPref.ToString(), count + 1);
        return false;
    }
}
