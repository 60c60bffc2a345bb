/*
 * Gives press feedback on a UI element: pressing multiplies its scale by scaleFactor, releasing or
 * leaving resets it to one, and re-entering while still pressed scales it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;       

public class ChangeScaleForButton : MonoBehaviour,IPointerDownHandler, IPointerUpHandler,IPointerExitHandler,IPointerEnterHandler
{
  
    public float scaleFactor;

    bool clicked = false;
    public void OnPointerDown(PointerEventData eventData)
    {
        
        transform.localScale *= scaleFactor;
        clicked = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Resets to Vector3.one instead of dividing by scaleFactor, so any other resting scale is
        // lost on release.
        transform.localScale = Vector3.one;
        clicked = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (clicked)
        {
            transform.localScale *= scaleFactor;
        }
    }

   
}
