using UnityEngine;

/// <summary>
/// Base of the components that turn a game controller's buttons into game actions.
/// </summary>
public abstract class ControllerButtonWrapper : MonoBehaviour
{
}
