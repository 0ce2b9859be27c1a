using UnityEngine;
using DragObserverPMGUI = DragObserver;
using ObserverTouchPMGUI = ObserverTouch;

public class ObserverMultiTouchPMGUI 
{
	public bool Running;									// Has it been ended yet?
	public bool Start;										// Is it the first update?
	public int ModifiedTouchIdx;							// Current modified Touch
	public int TouchCount;									// Number of running Touches
	public int MultiTouchId;								// Id of current MultiTouch
	public ObserverTouchPMGUI[] Touches;					// All the Touches
	public UnityEngine.Object UserData;						// Shared Userdata between Touches
	public DragObserverPMGUI.MultiTouchDelegate TouchDelegate;	// delegate filled by user
	
	public DragObserverPMGUI Observer;						// own observer
	
	/// <summary>
	/// Indexes the observer's shared touch array by touch id, not this object's Touches.
	/// </summary>
	public ObserverTouchPMGUI ModifiedTouch
	{
		get
		{
			return Observer.Touches[ModifiedTouchIdx];
		}
	}

	public ObserverMultiTouchPMGUI(int multiId)
	{
		Running = false;
		// Sized to the observer's maximum touch count.
		Touches = new ObserverTouchPMGUI[DragObserverPMGUI.MaxTouchCount];
		MultiTouchId = multiId;
		Observer = DragObserverPMGUI.Instance;
	}
	
	public void BeginMultiTouch(int touchId)
	{
		ModifiedTouchIdx = touchId;
		// Start is true only during this delegate call, letting the delegate set initial values.
		// It is false during MultiTouch calls.
		Start = true;
		// inits start values
		if(TouchDelegate != null){			
			TouchDelegate(this);
		}
		Start = false;
	}


	public void EndMultiTouch()
	{
		// Clearing the delegate stops further callbacks. Only the first TouchCount entries are
		// reset, so Touches must be filled from index 0.
		TouchDelegate = null;
		Running = false;
		for(int i=0; i < TouchCount; i++)
			Touches[i].multiTouch = false;
	}


	public void CreateMultiTouch()
	{
		Running = true;
	}


	public void MultiTouch(int TouchId)
	{
		ModifiedTouchIdx = TouchId;
		if(TouchDelegate != null){
			// user defined multitouch
			TouchDelegate(this);
		}
	}
}
