/*
 * Lets one click handler serve many objects. Get reuses the listener already on an object or adds
 * one, and each pointer click calls onClick with the clicked object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// 点击监听: onClick 带上被点击的对象
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
            listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick(gameObject);
    }
}
