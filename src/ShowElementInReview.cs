/*
 * Calls SetState once application initialization is done, either right away in Awake or later from
 * InitializedEvent, and again on each enable after that.
 */
using UnityEngine;

public class ShowElementInReview : MonoBehaviour
{
	public bool stateInReview;

	private void Awake()
	{
		if (ApplicationInitialization.IsInitialized)
		{
			Init();
		}
		else
		{
			ApplicationInitialization.InitializedEvent += Init;
		}
	}

	private void OnEnable()
	{
		if (ApplicationInitialization.IsInitialized)
		{
			SetState();
		}
	}

	private void OnDestroy()
	{
		ApplicationInitialization.InitializedEvent -= Init;
	}

	private void Init()
	{
		// Unsubscribing here makes the handler run only once. OnDestroy also unsubscribes, which
		// covers objects destroyed before initialization.
		ApplicationInitialization.InitializedEvent -= Init;
		SetState();
	}

	private void SetState()
	{
	}

	private void SetState(bool elementState)
	{
		// When true, the object is active exactly when stateInReview is set. When false, the
		// object takes the opposite state.
		if (elementState)
		{
			base.gameObject.SetActive(stateInReview);
		}
		else
		{
			base.gameObject.SetActive(!stateInReview);
		}
	}
}
