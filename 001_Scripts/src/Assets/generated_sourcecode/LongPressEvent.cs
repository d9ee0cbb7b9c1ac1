/*
 * Shows the child named "Image" after the pointer is held down on this object for holdTime
 * seconds, and hides it when the pointer is released or exits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
public class LongPressEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler  {

    public UnityEvent onLongPress = new UnityEvent();
    /// <summary>
    /// Delay in seconds before a held press counts.
    /// </summary>
    private float holdTime = 1;

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CancelInvoke("OnLongPress");
        transform.gameObject.transform.Find("Image").gameObject.SetActive(false);
        
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Runs OnLongPress by name after the delay unless pointer up or exit cancels it first.
        Invoke("OnLongPress", holdTime);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        CancelInvoke("OnLongPress");
        transform.gameObject.transform.Find("Image").gameObject.SetActive(false);

    }

    public void OnLongPress()
    {
        transform.gameObject.transform.Find("Image").gameObject.SetActive(true);
    }
}
