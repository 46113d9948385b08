/*
 * A horizontal drag handle whose x position is turned into a formatted time label. Pointer down
 * records the offset between the handle and the pointer in canvas space. Each drag then moves the
 * handle to the pointer plus that offset, clamped to the range set by SetRange. CanDrag and
 * ProcessDrag are hooks that subclasses use to keep a pair of handles apart. DragStartEvent fires
 * on the first accepted drag after a press, ProcessDragEvent fires on every accepted drag, and
 * DragEndEvent fires when the drag ends.
 */
using Script.Events;
using Script.Manager.Game;
using Script.UILogic.Common;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragBarBase :MonoBehaviour ,IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{ 
    public event System.Action DragStartEvent;
    public event System.Action ProcessDragEvent;
    public event System.Action DragEndEvent;
    private RectTransform _rectTransform;

    private Vector2 _offsetPoint;

    public Text TimeText;

    /// <summary>
    /// Sign of the latest pointer movement: 1 when the pointer moved right since the previous
    /// event, otherwise -1, including when it did not move.
    /// </summary>
    protected int _direction;

    private Vector2 _startPoint;
    protected float MinPosition = 0;
    protected float MaxPosition = 0;
    public float TimePerDis;
    
    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }
    
    public void SetRange(float min, float max)
    {
        MinPosition = min;
        MaxPosition = max;
    }

    public float GetPosition()
    {
        return _rectTransform.anchoredPosition.x;
    }

    public void SetPosition(float x)
    {
        var newPosition = _rectTransform.anchoredPosition;
        newPosition.x = Mathf.Clamp(x, MinPosition, MaxPosition);
        _rectTransform.anchoredPosition = newPosition;
        ShowTime();
    }

    private bool _isDown;
    public void OnPointerDown(PointerEventData eventData)
    {
        var uiPoint = new Vector2();
        if (GameManager.GetInstance().GetApplication().AppUiCanvas.ScreenPointToUIPoint(eventData.position, out uiPoint))
        {
            _startPoint = eventData.position;
            // Keeping this offset stops the handle from jumping so that its pivot sits under the
            // pointer.
            _offsetPoint = _rectTransform.anchoredPosition - uiPoint;
        }

        _isDown = true;
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        var uiPoint = new Vector2();
        if (!GameManager.GetInstance().GetApplication().AppUiCanvas.ScreenPointToUIPoint(eventData.position,
            out uiPoint))
        {
            return;
        }

        // Direction is updated before CanDrag, so a handle blocked in one direction still learns
        // when the pointer turns back and can move again.
        _direction = eventData.position.x > _startPoint.x ? 1 : -1;
        _startPoint = eventData.position;
        if (!CanDrag())
        {
            return;
        }
        Vector2 newPosition = _offsetPoint + uiPoint;
        // _isDown makes DragStartEvent fire once per press, and only after CanDrag first allows a
        // move.
        if (_isDown)
        {
            _isDown = false;
            DragStartEvent?.Invoke();
        }
        SetPosition(newPosition.x);
        ProcessDrag();
        ProcessDragEvent?.Invoke();
    }

    protected virtual bool CanDrag()
    {
        return true;
    }

    protected virtual void ProcessDrag()
    {
        ShowTime();
    }

    private void ShowTime()
    {
        // Position 15 maps to 0. For example, x = 75 with TimePerDis 2 gives (75 - 15) / 2 = 30,
        // truncated toward zero and passed to GetMinuteTimeFormat.
        int value = (int)((GetPosition() - 15) / TimePerDis);
        TimeText.text = TimeUtil.GetMinuteTimeFormat(value);
    }

    public void UpdateView()
    {
        ShowTime();
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
    }
    
    public void OnEndDrag(PointerEventData eventData)
    {
        DragEndEvent?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}
