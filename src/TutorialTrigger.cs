/*
 * Opens a numbered tutorial menu and pauses the level the first time a vehicle enters this
 * trigger. Whether it has fired is kept through the persistent level state manager: each change
 * raises StateChanged with the flag, and SetObjectState restores it. A game restart clears the
 * flag only when repeatAfterRestart is set. Index and repeat flag also round-trip through the
 * level element parameter dictionary.
 */
using System;
using System.Collections.Generic;
using ParkingGame.Levels;
using UnityEngine;
using ParkingGame.Gameplay;

public class TutorialTrigger : LevelElement, IPersistentLevelObject
{
    public int tutorialIndex;
    public bool repeatAfterRestart;

    private bool triggeredOnce;
    private bool isPersistentRegistered;

    public event Action<IPersistentLevelObject, object> StateChanged;

    /// <summary>
    /// Both the persistent key and the menu name come from the index, e.g. index 3 gives
    /// "Tutorial_3".
    /// </summary>
    public string ElementGUID { get { return "Tutorial_" + tutorialIndex; } }

    void Start()
    {
        GameManager.Instance.GameRestart += HandleGameRestart;
        PersistentLevelStateManager.Instance.RegisterClient(this);
        isPersistentRegistered = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy ();
        // The flag guards removal when destruction happens before Start has registered this
        // object.
        if(isPersistentRegistered)
            PersistentLevelStateManager.Instance.RemoveClient(this);
        if(GameManager.Instance != null)
            GameManager.Instance.GameRestart -= HandleGameRestart;
    }

    void OnTriggerEnter(Collider coll)
    {
        // Once triggeredOnce is set, later entries by any vehicle do nothing until a restart or
        // saved state clears it.
        if(coll.gameObject.layer == LayerMask.NameToLayer("Vehicle") && !triggeredOnce)
        {
            triggeredOnce = true;
            OnStateChanged();
            MenuManager.Instance.OpenMenu("Tutorial_" + tutorialIndex);
            GameManager.Instance.PauseLevel(true);
        }
    }

    void HandleGameRestart()
    {
        // Without repeatAfterRestart the tutorial stays spent across restarts.
        if(repeatAfterRestart)
        {
            triggeredOnce = false;
            OnStateChanged();
        }
    }

    /// <summary>
    /// A saved true keeps a tutorial that was already shown on this level from opening again.
    /// </summary>
    public void SetObjectState(object state)
    {
        // Null means not shown; any other value is cast directly, so it must be a boxed bool.
        triggeredOnce = state != null && (bool)state;
    }

    private void OnStateChanged()
    {
        if (StateChanged != null)
        {
            StateChanged(this, triggeredOnce);
        }
    }

    #region LevelElement
    protected override void ElementParametersSaving ()
    {
        base.ElementParametersSaving ();
        if(elementParameters == null)
            elementParameters = new Dictionary<object, object>();
        // Written under the keys that ElementParametersLoaded reads back.
        elementParameters["index"] = tutorialIndex;
        elementParameters["repeat"] = repeatAfterRestart;
    }

    protected override void ElementParametersLoaded ()
    {
        base.ElementParametersLoaded ();
        if(elementParameters != null)
        {
            // Direct casts require both keys to be present with int and bool values.
            tutorialIndex = (int)elementParameters["index"];
            repeatAfterRestart = (bool)elementParameters["repeat"];
        }
    }
    #endregion
}
