/*
 * Records a point of interest's visited flag as a time-stamped history that the game state
 * recorder can replay and rewind. The component registers itself once the recorder singleton
 * exists. The recorder must then call InitObject before any frame, reset or rewind call, because
 * those calls use the history created there.
 */
using UnityEngine;
using ParkingGame;
using ParkingGame.Levels;
using System.Collections;

public class PointOfInterestRecorder : MonoBehaviour, IObjectStateRecorder {
	PointOfInterestState pointState;
	PointOfInterest point;

	public IObjectState ObjectState
	{
		get { return pointState; }
	}

	public float BufferLengthSeconds {
		get;
		private set;
	}

	bool isVisited;

	private void Awake()
	{
		if(GameStateRecorder.Instance != null)
		{
			Init ();
		}
		else
		{
			StartCoroutine("WaitForGameStateRecorder");
		}
	}
	
	private IEnumerator WaitForGameStateRecorder()
	{
		// Polls once per frame until the recorder appears.
		while(GameStateRecorder.Instance == null)
		{
			yield return new WaitForEndOfFrame();
		}
		
		Init ();
	}

	private void Init()
	{
		point = GetComponent<PointOfInterest>();

		GameStateRecorder.Instance.RegisterRecorder(this);
	}

	public void InitObject(float bufferLengthSeconds)
	{
		BufferLengthSeconds = bufferLengthSeconds;
		pointState = new PointOfInterestState();
		pointState.wasPointVisited = new ValueChangeTracker<bool>(point.IsVisited);
		isVisited = point.IsVisited;
	}

	public void RecordFrame(float time)
	{
		// A change is stored only when the flag differs from the last recorded value, so the
		// history holds transitions, not every frame.
		if(isVisited != point.IsVisited)
		{
			pointState.wasPointVisited.AddChange(time, point.IsVisited);
			isVisited = point.IsVisited;
		}
	}

	public void Reset()
	{
		isVisited = false;
		
		if(pointState != null)
		{
			// Keeps only entries at time 0, including the start value added in InitObject.
			pointState.wasPointVisited.RemoveToTime(0);
		}
	}

	public void SetFrame(float time)
	{
		point.IsVisited = pointState.wasPointVisited.GetValue(time);
		isVisited = point.IsVisited;
    }

	public void StartRewind(float time)
	{
		RecordFrame(time);
	}

	public void StopRewind(float time)
	{
		// Drops the history after the rewind point, then records the current flag if it differs.
		pointState.wasPointVisited.RemoveToTime(time);
		RecordFrame(time);
	}
}
