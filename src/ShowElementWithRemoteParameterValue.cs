/*
 * Shows or hides this GameObject depending on whether a remote parameter equals a target value. It
 * re-evaluates on enable and on application initialization or refresh events, which stay
 * subscribed while the object is hidden.
 */
using UnityEngine;

public class ShowElementWithRemoteParameterValue : MonoBehaviour
{
	public bool stateWithValue;
	public RemoteParamName paramName;
	public string targetValue;

	void Awake()
	{
		ApplicationInitialization.InitializedEvent += SetState;
		ApplicationInitialization.Refresh += SetState;
	}

	void OnEnable()
	{
		SetState();
	}

	void OnDestroy()
	{
		ApplicationInitialization.InitializedEvent -= SetState;
		ApplicationInitialization.Refresh -= SetState;
	}

	void OnFacebookLiked()
	{
		SetState();
	}

	void SetState()
	{
		// Active when the match result equals stateWithValue; with stateWithValue false, the
		// object shows only when the values differ.
		gameObject.SetActive((PluginManager.GetRemoteParameter(paramName.ToString()) == targetValue) == stateWithValue);
	}
}
