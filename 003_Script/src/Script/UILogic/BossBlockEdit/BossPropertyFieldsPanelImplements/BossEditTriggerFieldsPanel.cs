/*
 * Shows where a boss trigger sits and lets the user pick a new point. The button only raises
 * SelectTrigger for outside code to handle; the chosen point comes back through SetTriggerPoint,
 * which stores it and refreshes the label. ClearView shows zero without changing the data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements
{
    public class TriggerData
    {
        public Vector2 Position;
        /// <summary>
        /// The size defaults to one unit on both axes.
        /// </summary>
        public Vector2 Size = Vector2.one;
    }
    public class BossEditTriggerFieldsPanel : BossEditFieldsPanelBase
    {
        public event Action SelectTrigger; 
        public Text PositionText;
        public Button SelectTriggerPointBtn;
        private TriggerData _data;

        void Awake()
        {
            SelectTriggerPointBtn.onClick.AddListener(OnSelectTrigger);
        }

        private void OnSelectTrigger()
        {
            SelectTrigger?.Invoke();
        }

        public void SetData(TriggerData data)
        {
            _data = data;
            UpdateView();
        }

        public override void UpdateView()
        {
            PositionText.text = _data.Position.ToString();
        }

        public override void ClearView()
        {
            PositionText.text = Vector2.zero.ToString();
        }

        public void SetTriggerPoint(Vector2 vector2)
        {
            _data.Position = vector2;
            UpdateView();
        }
    }
}
