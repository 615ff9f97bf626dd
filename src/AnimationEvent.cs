/*
 * Invokes the UnityEvent at a given index of a serialized array; an out-of-range index throws.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEvent : MonoBehaviour
{
    public UnityEvent[] UnityEvents;

    public void TriggerUnityEvent(int index)
    {
        UnityEvents[index].Invoke();
    }
}
