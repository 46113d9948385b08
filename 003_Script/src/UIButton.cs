/*
 * Button that shows m_CursorTexture as the mouse cursor while hovered. It restores the system
 * cursor on exit or when disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class UIButton : Button
{
    /// <summary>
    /// A hot spot of (0,0) is the texture's top-left corner, which is the cursor's click point.
    /// </summary>
    private Vector2 m_HotSpot = Vector2.zero;
    public Texture2D m_CursorTexture;
    private CursorMode m_CursorMode = CursorMode.Auto;
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        // Resetting here keeps the custom cursor from lingering if the button is disabled while
        // hovered.
        Cursor.SetCursor(null, m_HotSpot, m_CursorMode);
    }
    public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        Cursor.SetCursor(m_CursorTexture, m_HotSpot, m_CursorMode);
    }
    public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        Cursor.SetCursor(null, m_HotSpot, m_CursorMode);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
