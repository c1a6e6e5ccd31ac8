using UnityEngine;

/// <summary>
/// Something the player can use. Interact raises the event set here, so the game's own event channel
/// hands the interaction on.
/// </summary>
public class Interactable : MonoBehaviour
{
    public bool _isInteractable = true;
    [SerializeField] GameEvent _onInteract;

    public void Interact()
    {
        _onInteract.RaiseEvent();
    }
}
