/*
 * Switches a Text's colour between enter and exit as the pointer hovers. OnEnable finds the Text
 * on first use and resets it to the exit colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class TextPointEnter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Color exit;
    public Color enter;
    Text text;
    private void OnEnable()
    {
        if (text == null)
        {
            text = this.GetComponent<Text>();
        }
        text.color = exit;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        text.color = enter;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        text.color = exit;
    }
}
