/*
 * Animates a panel in and out as a GameStateRecorder changes state. Entering shownState plays the
 * panel animation. Leaving it hides the play button, then reverses the panel animation during play
 * or the end-game animation, or rewinds it in any other game state. The play button appears at
 * most once per entry into shownState, the first time the recorder's time is set before its
 * recording end.
 */
using UnityEngine;
using ParkingGame;

public class RewindPanelAnimationController : MonoBehaviour {

	public GameStateRecorder.RecorderState shownState=GameStateRecorder.RecorderState.Rewinding;
	public GameObjectAnimation gameObjectAnimation;
	public GameObjectAnimation playButtonAnimation;

	bool valueChanged=false;

	void Start ()
	{
		// Handlers are attached only when recording is enabled, so with recording off the panel
		// stays in its rewound pose.
		if(GameStateRecorder.Instance!=null && GameStateRecorder.Instance.RecordingEnabled)
		{
			GameStateRecorder.Instance.StateChanged+=HandleStateChanged;
			GameStateRecorder.Instance.TimeSet+=HandleTimeSet;
		}
		
		if(gameObjectAnimation==null)
		{
			gameObjectAnimation=GetComponent<GameObjectAnimation>();
		}
		gameObjectAnimation.Rewind();

		if(playButtonAnimation!=null)
		{
			playButtonAnimation.Rewind();
			playButtonAnimation.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if(GameStateRecorder.Instance!=null)
		{
			GameStateRecorder.Instance.StateChanged-=HandleStateChanged;
			GameStateRecorder.Instance.TimeSet-=HandleTimeSet;
		}
	}

	void HandleTimeSet (float time)
	{
		// valueChanged latches, so the play button starts only once until HandleStateChanged
		// clears the latch on the next entry into shownState.
		if(!valueChanged)
		{
			if(time<GameStateRecorder.Instance.recordingEndTime)
			{
				valueChanged=true;

				if(playButtonAnimation!=null)
				{
					playButtonAnimation.gameObject.SetActive(true);
					playButtonAnimation.Play();
				}
			}
		}
	}

	void HandleStateChanged (GameStateRecorder.RecorderState recorderState)
	{
		if(recorderState==shownState)
		{
			if(gameObjectAnimation.IsPlaying)
			{
				gameObjectAnimation.Stop();
			}
			gameObjectAnimation.Play();

			if(playButtonAnimation!=null && playButtonAnimation.IsPlaying)
			{
				playButtonAnimation.Stop();
				playButtonAnimation.Rewind();
				playButtonAnimation.gameObject.SetActive(false);
			}
			valueChanged=false;
		}
		else
		{
			if(gameObjectAnimation.IsPlaying)
			{
				gameObjectAnimation.Stop();
			}

			if(playButtonAnimation!=null)
			{
				if(playButtonAnimation.IsPlaying)
				{
					playButtonAnimation.Stop();
				}
				playButtonAnimation.Rewind();
				playButtonAnimation.gameObject.SetActive(false);
			}

			// During play or the end-game animation the panel animates out. In other game states
			// it jumps back to its start pose without animating.
			if(ParkingGame.Gameplay.GameManager.Instance.GameState==ParkingGame.Gameplay.GameState.Playing || ParkingGame.Gameplay.GameManager.Instance.GameState==ParkingGame.Gameplay.GameState.EndGameAnimation)
			{
				gameObjectAnimation.PlayReverse();
			}
			else
			{
				gameObjectAnimation.Rewind();
			}
		}
	}
}
