/*
 * Timeline segment for one key frame's Duration. Its width grows with the duration, and an input
 * field edits it. Entered text is rounded to one decimal, clamped to 0.2–200 and written into the
 * frame. Resize then rewrites the width and field text and toggles the parent layout group so it
 * recomputes. Toggle changes are forwarded through SelectedEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit
{
    public class BossEditPositionDuration : MonoBehaviour
    {
        private RectTransform _transform;

        private Vector2 size;

        public InputField    TimeInput;
        private ToggleGroup       _toggleGroup;
        public  Toggle     DurationToggle;
        private HorizontalLayoutGroup       _parent;
        public event Action<bool, BossEditPositionDuration> SelectedEvent;
        private        BossKeyFrame _editNodeInfo;

        private void Awake()
        {
            _transform = GetComponent<RectTransform>();
            // The initial size is cached; Resize rewrites only its x, so the height stays as in
            // the prefab.
            size = _transform.sizeDelta;
            TimeInput.onEndEdit.AddListener(OnTimeInput);
            DurationToggle.onValueChanged.AddListener(OnTap);

            SetGroup();

        }

        public BossKeyFrame GetNodeInfo()
        {
            return _editNodeInfo;
        }

        private void OnTap(bool value)
        {
            SelectedEvent?.Invoke(value, this);
        }


        public void SetGroup(ToggleGroup group)
        {
            _toggleGroup = group;
            SetGroup();
        }

        public void SetParent(HorizontalLayoutGroup layout)
        {
            _parent = layout;
        }

        private void SetGroup()
        {
            if (DurationToggle != null)
            {
                DurationToggle.group = _toggleGroup;
            }
        }

        private void OnDestroy()
        {
            SelectedEvent = null;
        }

        private void OnTimeInput(string value)
        {
            try
            {
                // Parsing, formatting to one decimal and parsing again rounds the value, e.g.
                // "1.26" becomes 1.3. The clamp then keeps it within 0.2..200.
                float target = float.Parse(float.Parse(value).ToString("0.0"));
                target = Mathf.Clamp(target, 0.2f, 200);
                // An unchanged value skips the resize.
                if (Math.Abs(target - _editNodeInfo.Duration) < float.Epsilon)
                {
                    return;
                }

                _editNodeInfo.Duration = target;
                Resize();
            }
            catch (Exception)
            {
                // Empty or non-numeric text lands here, and the field is restored to the current
                // duration.
                TimeInput.text = _editNodeInfo.Duration.ToString();
            }
        }
        private void UpdateView()
        {
            TimeInput.text = _editNodeInfo.Duration.ToString();
        }

        public void SetInfo(BossKeyFrame info)
        {
            _editNodeInfo = info;
            Resize();
        }

        private void Refresh()
        {
            if (_parent == null)
            {
                return;
            }

            // Disabling and then re-enabling the HorizontalLayoutGroup makes it lay out the
            // segments again with the new width.
            _parent.enabled = false;
            _parent.enabled = true;
        }

        public void Resize()
        {
            // The width is 30 plus 100 per unit of Duration, e.g. 1.5 gives 180.
            size.x            = 30 + _editNodeInfo.Duration * 100;
            _transform.sizeDelta = size;
            UpdateView();
            Refresh();
        } 
        
    }
}
