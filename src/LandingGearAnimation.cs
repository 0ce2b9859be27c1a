/*
 * Plays the landing gear show and hide clips on a single Animation, reached through a scene
 * instance that is found lazily. The current state lives in a static field, so asking for the
 * state already set plays nothing.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class LandingGearAnimation : MonoBehaviour
{
	private static LandingGearAnimation instance;
	public Animation LandingGearAnim;

	public static LandingGearState landingGearState; 


	public static LandingGearAnimation Instance
	{
		get 
		{
			if (instance == null) {
				instance = FindObjectOfType (typeof(LandingGearAnimation)) as LandingGearAnimation;
			}

			return instance;
		}
	}

	void Start ()
	{
		landingGearState = LandingGearState.isShow;
	}


	public static void ShowHideLandingGear (LandingGearState animationLandingGear) 
	{
		Instance.showHideLandingGear (animationLandingGear);
	}

	void showHideLandingGear (LandingGearState animationLandingGear)
	{
		// Start sets the state to shown, so the first show request after Start is ignored.
		if (animationLandingGear == LandingGearAnimation.landingGearState) {
			return;
		} else {
			LandingGearAnimation.landingGearState = animationLandingGear;
			switch (animationLandingGear) 
			{
			case LandingGearState.isShow:
				// An Animation named ConcordAnims also plays its own gear clip before the shared
				// one.
				if (LandingGearAnim.name == "ConcordAnims") {
					LandingGearAnim.Play ("GearShow");
				}

				// The shared show clip plays only when a GameManager exists, while the hide clip
				// always plays.
				if(GameManager.Instance)
				{
					LandingGearAnim.Play ("ShowGear");
				}

				break;
			case LandingGearState.isHide:
				if (LandingGearAnim.name == "ConcordAnims") {
					LandingGearAnim.Play ("GearHide");
				}
				LandingGearAnim.Play("HideGear");
				break;
			}
		}
	}


	public void ConcordAnim_dziub1() 
	{
		LandingGearAnim.Play ("dziub1");
	}

	public void ConcordAnim_dziub2()
	{
		LandingGearAnim.Play ("dziub2");
	}


}
