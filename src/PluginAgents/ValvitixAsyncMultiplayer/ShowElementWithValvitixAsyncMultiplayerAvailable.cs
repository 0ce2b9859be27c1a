/*
 * Shows or hides its GameObject depending on whether multiplayer is available. It checks once in
 * Awake and again each time the manager raises its initialized event. OnDestroy removes the
 * subscription.
 */
using UnityEngine;

namespace PluginAgents.ValvitixAsyncMultiplayer
{
    public class ShowElementWithValvitixAsyncMultiplayerAvailable : MonoBehaviour
    {
        /// <summary>
        /// When false, the object is shown only while multiplayer is unavailable.
        /// </summary>
        public bool stateWithMultiplayer = true;

        private void Awake()
        {
            ValvitixAsyncMultiplayerManager.MultiplayerInitializedEvent += HandleMultiplayerInitializedEvent;
            SetObjectState(ValvitixAsyncMultiplayerManager.IsMultiplayerAvailable());
        }

        private void OnDestroy()
        {
            ValvitixAsyncMultiplayerManager.MultiplayerInitializedEvent -= HandleMultiplayerInitializedEvent;
        }

        private void HandleMultiplayerInitializedEvent()
        {
            SetObjectState();
        }

        private void SetObjectState()
        {
            SetObjectState(ValvitixAsyncMultiplayerManager.IsMultiplayerAvailable());
        }

        private void SetObjectState(bool multiplayerState)
        {
            // SetActive is called only when the state must change. activeInHierarchy also reflects
            // whether the parents are active.
            if (multiplayerState == stateWithMultiplayer && !gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
            else if (multiplayerState != stateWithMultiplayer && gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
