/*
 * Shows icon while the pointer hovers and hides it on exit or when disabled, so it does not stay
 * visible after the object is hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// 关闭按钮
/// </summary>
public class XButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject icon;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (icon)
        {
            icon.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (icon)
        {
            icon.SetActive(false);
        }
    }
    
    void OnDisable()
    {
        if (icon)
        {
            icon.SetActive(false);
        }
    }
}
