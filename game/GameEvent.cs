/*
 * Event asset: RaiseEvent passes itself to every subscriber and does nothing when there are none.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Events/GameEvent")]
public class GameEvent : ScriptableObject
{
    public UnityEngine.Events.UnityAction<GameEvent> OnEventRaised;

    public void RaiseEvent()
    {
        if (OnEventRaised != null)
        {
            OnEventRaised.Invoke(this);
        }
    }
}
