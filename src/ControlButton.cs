/*
 * Tracks whether a UI element is held: pointer down sets isPressed, and release or the pointer
 * leaving the element clears it, so other scripts can poll it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlButton : MonoBehaviour,IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public bool isPressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPressed = false;
    }
}
