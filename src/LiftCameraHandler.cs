/*
 * Moves a lift camera through a lift ride according to the lift animation's progress. TurnOnCamera
 * resets state, activates the camera at the pose that matches the current progress and subscribes
 * to progress updates; each update re-checks the thresholds and moves the camera. A ride between
 * adjacent floors switches to the end floor past half progress. Longer rides use the overhead pose
 * past one third and the end floor past two thirds; at the end floor the visible floors are
 * swapped and progress updates stop. The camera turns off when the animation ends, when the car
 * leaves the trigger, or when the controller reports it disabled.
 */
using UnityEngine;

public class LiftCameraHandler
{
    
    private LiftLevelSequence currentSequence;

    private Transform[] liftCameraPositions;

    private Transform aboveLiftCameraPosition;

    private LiftCameraController 	myLiftCameraController;
    private LiftAnimation 			myLiftAnimation;
    private LiftAnimationTrigger 	myLiftAnimationTrigger;
    private LiftFloorSwitcher 		liftFloorSwitcher;

    /// <summary>
    /// Set by TurnOnCamera and cleared by TurnOffCamera or the controller's disable event;
    /// TurnOffCamera deactivates the camera only while this is true.
    /// </summary>
    public bool isWorking;

    private bool oneThirdDone;
    private bool twoThirdDone;
    private bool halfDone;
   
    private bool skipMiddlePhase;
    
    public LiftCameraHandler(Transform[] liftCameraPositions, Transform aboveLiftCameraPosition, LiftCameraController cameraController, LiftAnimation myLiftAnimation, LiftAnimationTrigger myLiftAnimationTrigger, LiftFloorSwitcher liftFloorSwitcher)
    {
        this.liftCameraPositions = liftCameraPositions;
        this.aboveLiftCameraPosition = aboveLiftCameraPosition;

        this.myLiftCameraController = cameraController;
        this.myLiftAnimation = myLiftAnimation;
        this.myLiftAnimationTrigger = myLiftAnimationTrigger;
        this.liftFloorSwitcher = liftFloorSwitcher;
    }

    /// <summary>
    /// Clears the phase flags and removes every handler, so a repeated TurnOnCamera never
    /// double-subscribes; removing an event handler that was never added has no effect.
    /// </summary>
    public void ResetState()
    {
        oneThirdDone = false;
        twoThirdDone = false;
        halfDone = false;
        skipMiddlePhase = false;
        if (myLiftAnimation != null)
        {
            myLiftAnimation.AnimationProgress -= HandleAnimationProgress;
        }

        if (myLiftAnimationTrigger!=null)
        {
            myLiftAnimationTrigger.CarLeftCollider-=HandleCarLeftCollider;
            myLiftAnimationTrigger.CarStayedInCollider -= HandleCarStayedInCollider;
        }

        if (myLiftCameraController)
        {
            myLiftCameraController.LiftCameraDisabled -= MyLiftCameraController_LiftCameraDisabled;
        }
    }
    
    public void TurnOnCamera(LiftLevelSequence currentSequence)
    {
        ResetState();
        this.currentSequence = currentSequence;
        // Example: floors 2 to 3 give |2 - 3| = 1, so the overhead phase is skipped and the end
        // floor is used past 0.5 progress.
        if (Mathf.Abs(currentSequence.startingFloor - currentSequence.endFloor) == 1)
        {
            skipMiddlePhase = true; 
        }
        SwitchCameraWithProgress(turnOn:true);
        myLiftAnimation.AnimationProgress += HandleAnimationProgress;

        myLiftCameraController.LiftCameraDisabled += MyLiftCameraController_LiftCameraDisabled;

        
        isWorking = true;
    }

    private void SwitchFloors()
    {
        if (liftFloorSwitcher!=null)
        {
            liftFloorSwitcher.SwitchFloor(currentSequence.startingFloor, false);
            liftFloorSwitcher.SwitchFloor(currentSequence.endFloor, true);
        }
    }

    /// <summary>
    /// With turnOn the chosen pose activates the camera instead of moving it; progress updates call
    /// this with false.
    /// </summary>
    private void SwitchCameraWithProgress(bool turnOn=false)
    {
        if (skipMiddlePhase)
        {
            if (!halfDone && myLiftAnimation.progress > 0.5f)
            {
                SwitchCamera(currentSequence.endFloor, turnOn);
                SwitchFloors();
                myLiftAnimation.AnimationProgress -= HandleAnimationProgress;
                halfDone = true;
            }
            else if (turnOn)
            {
                SwitchCamera(currentSequence.startingFloor, turnOn);
            }
               
        }
        else 
        {
            
            if (!twoThirdDone && myLiftAnimation.progress > 0.66f)
            {
                SwitchCamera(currentSequence.endFloor, turnOn);
                SwitchFloors();
			
                twoThirdDone = true;
                myLiftAnimation.AnimationProgress -= HandleAnimationProgress;
            }
            else if (!oneThirdDone && myLiftAnimation.progress > 0.33f)
            {
                // -1 selects the overhead pose rather than a floor pose.
                SwitchCamera(-1, turnOn);
            }

            else if (turnOn)
            {
                SwitchCamera(currentSequence.startingFloor, turnOn);
            }

        }
    }

    /// <summary>
    /// Clamps the floor index: anything past the last position uses the last one, values below -1
    /// become 0, and -1 selects aboveLiftCameraPosition. Example: with 3 positions, floor 5 becomes
    /// 2 and floor -4 becomes 0.
    /// </summary>
    private void SwitchCamera(int floor, bool turnOn=false)
    {
        if (floor >= liftCameraPositions.Length)
        {
            floor = liftCameraPositions.Length-1;
        }
        else if (floor < -1)
        {
            floor = 0;
        }
        if (floor == -1)
        {
            if (!turnOn)
            {
                myLiftCameraController.MoveLiftCamera(aboveLiftCameraPosition.position, aboveLiftCameraPosition.rotation);
            }
            else
            {
                 myLiftCameraController.ActivateLiftCamera(aboveLiftCameraPosition.position, aboveLiftCameraPosition.rotation);
            }
        }
        else
        {
            var camPos = liftCameraPositions[floor];

            if (!turnOn)
            {
                myLiftCameraController.MoveLiftCamera(camPos.position, camPos.rotation);
            }
            else
            {
                myLiftCameraController.ActivateLiftCamera(camPos.position, camPos.rotation);
            }
        }

    }

    public void TurnOffCamera()
    {
        
        if (isWorking)
        {
            myLiftCameraController.DeactivateLiftCamera();
        }
        isWorking = false;
    }

    private void HandleAnimationProgress(float progress)
    {
        SwitchCameraWithProgress();
    }

    public void HandleAnimationEnded()
    {
        TurnOffCamera();
    }

    private void SwitchCameraAfterPlayerLeftCollider()
    {
        
        myLiftAnimationTrigger.CarLeftCollider += HandleCarLeftCollider;
        myLiftAnimationTrigger.CarStayedInCollider += HandleCarStayedInCollider;
    }

    /// <summary>
    /// Leaving the trigger turns the camera off; both trigger handlers are removed, so only the
    /// first of the two events takes effect.
    /// </summary>
    private void HandleCarLeftCollider()
    {
        TurnOffCamera();
        myLiftAnimationTrigger.CarLeftCollider -= HandleCarLeftCollider;
        myLiftAnimationTrigger.CarStayedInCollider -= HandleCarStayedInCollider;
    }

    private void HandleCarStayedInCollider()
    {
        myLiftAnimationTrigger.CarLeftCollider -= HandleCarLeftCollider;
        myLiftAnimationTrigger.CarStayedInCollider -= HandleCarStayedInCollider;
    }

    /// <summary>
    /// Clears isWorking before resetting, so a later TurnOffCamera does not deactivate the already
    /// disabled camera again.
    /// </summary>
    void MyLiftCameraController_LiftCameraDisabled()
    {
        isWorking = false;
        ResetState();
    }
}
