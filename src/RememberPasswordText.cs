/*
 * Turns the assigned text yellow while the pointer is over this object and back to white when the
 * pointer leaves.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RememberPasswordText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TextMeshProUGUI rememberPasswordText;

    public void OnPointerEnter(PointerEventData eventData)
    {
        rememberPasswordText.color = Color.yellow;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        rememberPasswordText.color = Color.white;
    }
}
