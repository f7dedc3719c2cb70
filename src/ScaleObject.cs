/*
 * Shrinks this object to 90% in x and y while pressed and restores full scale on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScaleObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        this.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }
}
