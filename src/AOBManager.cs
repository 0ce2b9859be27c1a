/*
 * Turns the completion message of an AppOnboard experience into a typed callback: it parses the
 * JSON arguments when present and forwards whether the end was reached and whether the store was
 * visited.
 */
using System;
using AppOnboard;
using ParkingGame;
using ParkingGame.Story;
using UnityEngine; 

public class AOBManager : MonoBehaviour 
{  

    #region AppOnboard delegates 
    public AppOnboardExperienceCompletedDelegate AOBSuccessEvent;
    public void  AOBSuccess(String args) 
	{
		// When args is null, the subscriber gets reached-end true and store-visited false.
		bool isStoreVisited= false;//default value
		bool isReachedEnd = true;//default value
		//correct the default value using "args" received
		if(args!=null)
		{
			AppOnboardExperienceCompletedInfo _info = JsonUtility.FromJson<AppOnboardExperienceCompletedInfo>(args);
			isStoreVisited = _info.visitedStore;
			isReachedEnd = _info.reachedEnd;
		}

        if(AOBSuccessEvent != null)
            AOBSuccessEvent(isReachedEnd, isStoreVisited);
    }
    #endregion

}
