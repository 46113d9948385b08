/*
 * Swaps two GameObjects on hover. Entering hides orgin and shows enter, and leaving does the
 * reverse.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject orgin;
    public GameObject enter;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (orgin)
        {
            orgin.SetActive(false);
        }
        if (enter)
        {
            enter.SetActive(true);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (orgin)
        {
            orgin.SetActive(true);
        }
        if (enter)
        {
            enter.SetActive(false);
        }
    }

    /// <summary>
    /// Resets to the non-hover look whenever the object is enabled, so it does not reappear in a
    /// stale hovered state. A null orgin or enter is skipped throughout.
    /// </summary>
    void OnEnable()
    {
        Close();
    }

    void Close()
    {
        if (orgin)
        {
            orgin.SetActive(true);
        }
        if (enter)
        {
            enter.SetActive(false);
        }
    }
}
