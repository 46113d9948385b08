/*
 * Timeline toggle for one key frame. It shows the frame's name and reports each toggle change
 * through SelectedEvent, with the new on state and itself. A ToggleGroup passed through SetGroup
 * links the bars together.
 */
using System;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit
{
    public class BossEditPositionBar : MonoBehaviour
    {
        private BossKeyFrame      _info;
        public  Toggle     TagButton;
        public  Text            TagText;
        private ToggleGroup     _group;
        public event Action<bool, BossEditPositionBar> SelectedEvent;

        public BossKeyFrame GetNodeInfo()
        {
            return _info;
        }

        private void Awake()
        {
            TagButton.onValueChanged.AddListener(OnTap);
            // Applies whatever group is stored, which is null until the public SetGroup(group) is
            // called.
            SetGroup();
        }

        private void OnTap(bool value)
        {
            SelectedEvent?.Invoke(value, this);
        }

        private void OnDestroy()
        {
            SelectedEvent = null;
        }

        public void SetGroup(ToggleGroup group)
        {
            _group = group;
            SetGroup();
        }

        private void SetGroup()
        {
            if (TagButton != null)
            {
                TagButton.group = _group;
            }
        }


        public void SetTag()
        {
            // Needs SetInfo to have bound a frame first.
            TagText.text = _info.Name;
        }

        public void SetSelected(bool isSelected)
        {
            // Toggle.isOn notifies listeners only when the value changes, and that notification
            // raises SelectedEvent.
            TagButton.isOn = isSelected;
        }


        /// <summary>
        /// 设置关键帧信息
        /// </summary>
        public void SetInfo(BossKeyFrame info)
        {
            _info = info;
            UpdateView();
        }

        private void UpdateView()
        {
            SetTag();
        }
    }
}
