/*
 * Receives pointer enter, exit and click events and OnEnable calls. Every one of these bodies is
 * empty, so none of them changes any state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class SourceMouseEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
    }
    public void OnPointerExit(PointerEventData eventData)
    {
    }            
    void OnEnable()
    {
    }
}
