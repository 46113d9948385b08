/*
 * Draggable, clickable marker for one boss key frame in the edit area. In each Update it moves to
 * the frame's position divided by the ratio, and dragging writes the pointer position back
 * multiplied by that ratio, so the key-frame data alone decides where the marker sits. Both a
 * click and the start of a drag raise SelectedEvent with the bound frame. The selection state only
 * switches the Outline component.
 */
using System;
using Script.Manager.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit
{
    public class BossEditFlag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        private SpriteRenderer    _content;
        private bool              _isSelected;
        private BossKeyFrame      _frameData;
        private RectTransform     _rectTransform;
        private float             _ratio;
        private Outline           _outline;
        private RectTransform     _parentTransform;
        public  event Action<BossKeyFrame> SelectedEvent;
        public  Text              NameText;

        private void Awake()
        {
            _content = GetComponent<SpriteRenderer>();
            _rectTransform = GetComponent<RectTransform>();
            _outline = GetComponent<Outline>();
            // Cached once, so drag points are converted relative to the parent the flag had at
            // Awake.
            _parentTransform = transform.parent.GetComponent<RectTransform>();
            IsSelected = false;
        }
        
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                SetIsSelected();
            }
        }

        private void OnDestroy()
        {
            // Drops all subscribers so a destroyed flag holds no handlers.
            SelectedEvent = null;
        }


        //设置渲染 像素与UGUI画布的比例
        public void SetRatio(float ratio)
        {
            _ratio = ratio;
        }

        // 设置绑定的数据
        public void SetData(BossKeyFrame data)
        {
            _frameData = data;
            NameText.text = data.Name;
        }

        private void SetIsSelected()
        {
            _outline.enabled = _isSelected;
        }

        private void Update()
        {
            if (_frameData!=null)
            {
                // For example, a frame position of (192, 96) with ratio 1.92 places the marker at
                // (100, 50).
                SetPosition(_frameData.Transform.Position / _ratio);
            }
        }

        public BossKeyFrame GetFrameData()
        {
            return _frameData;
        }

        public void SetPosition(Vector2 vector2)
        {
            _rectTransform.anchoredPosition = vector2;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            SelectedEvent?.Invoke(_frameData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 screenPoint = default;
            // The pointer is converted into the parent rect's space, then scaled back to frame
            // units before it is stored.
            GameManager.GetInstance().GetApplication().AppUiCanvas.ScreenPointToUIPoint(eventData.position, out screenPoint, _parentTransform);
            _frameData.Transform.SetPosition(screenPoint * _ratio);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }

        private void OnDisable()
        {
            // A disabled flag stops catching raycasts, which lets presses pass through to what
            // lies beneath it.
            GetComponent<Image>().raycastTarget = false;
        }

        private void OnEnable()
        {
            GetComponent<Image>().raycastTarget = true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SelectedEvent?.Invoke(_frameData);
        }
    }
}
