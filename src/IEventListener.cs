/*
 * Contract pairing a subscribe step for event handlers with its matching unsubscribe step.
 */
using UnityEngine.EventSystems;

public interface IEventListener
{
    void AddEventHandlers();
    void RemoveEventHandlers();
}
