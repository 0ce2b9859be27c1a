/*
 * Activates at most one ModeObject's collider object at a time. All of them are deactivated on
 * Awake and on each level load. ShowElement takes the object for the current game mode. If there
 * is none, or its app is installed, it takes the object matching a random not-installed app id
 * instead, and it activates the chosen object's collider GameObject.
 */
using ParkingGame;
using ParkingGame.Gameplay;
using Settings;
using UnityEngine;
using System;
using System.Linq;


public class ShowInMode : MonoBehaviour
{
    public ModeObject[] objects = { new ModeObject("705114110"), new ModeObject("732814357"), new ModeObject("750902893"), new ModeObject("696583035"), new ModeObject("732804730"), new ModeObject("722231117"), new ModeObject("664619960") };
    public bool isShowing = false;

    ModeObject currentObject;

    static ShowInMode instance;

    public static ShowInMode Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ShowInMode)) as ShowInMode;
            }
            return instance;
        }
    }

    public void Awake()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i] != null && objects[i].collider != null)
            {
            }
        }

        DisableAll();

        // GameManager.Instance must already exist when Awake runs; OnDestroy removes the handler.
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;

    }

    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }
    }

    void HandleLevelLoaded()
    {
        DisableAll();
    }

    void DisableAll()
    {
        isShowing = false;

        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i] != null && objects[i].collider != null)
            {
                objects[i].collider.gameObject.SetActive(false);
            }
        }
    }

    void HandleTouchUp(ObserverTouch touch)
    {
       

    }


    public void ShowElement()
    {

        isShowing = true;

        // FirstOrDefault gives null when no object has the current mode, which sends control into
        // the fallback below.
        currentObject = objects.FirstOrDefault(x => x.mode == GameSettings.Instance.levelSettings.GameMode);

        if (currentObject != null)
            print("SHOW CALLED " + InstalledAppsBase.Instance.IsAppInstalled(currentObject.appID));


        if (currentObject == null || InstalledAppsBase.Instance.IsAppInstalled(currentObject.appID))
        {
            // The upper bound is exclusive. An empty NotInstalledIDs leaves nothing to show.
            int index = UnityEngine.Random.Range(0, InstalledAppsBase.Instance.NotInstalledIDs.Length);


            // If the drawn id matches no ModeObject, currentObject stays null and the warning is
            // logged.
            currentObject = InstalledAppsBase.Instance.NotInstalledIDs.Length == 0 ? null : objects.FirstOrDefault(x => x.appID == InstalledAppsBase.Instance.NotInstalledIDs[index]);
        }

        if (currentObject != null)
        {
            currentObject.collider.gameObject.SetActive(true);
        }
        else
        {
            Debug.LogWarning("MODE NOT FOUND");
        }
    }
}
