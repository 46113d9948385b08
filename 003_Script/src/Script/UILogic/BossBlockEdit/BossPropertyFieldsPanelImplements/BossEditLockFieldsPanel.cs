/*
 * Shows the per-axis speed lock flags of a LockSpeedData, which default to locked on both axes.
 * Awake forces both toggles on and disables them, so they cannot be changed from the UI.
 * UpdateView copies the bound flags into the toggles, and ClearView turns both back on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements
{
    public class LockSpeedData
    {
        public bool IsLockX = true;
        public bool IsLockY = true;
    }

    public class BossEditLockFieldsPanel : BossEditFieldsPanelBase
    {
        public Toggle LockXToggle;
        public Toggle LockYToggle;

        public LockSpeedData _data;

        private void Awake()
        {
            LockXToggle.isOn = true;
            LockYToggle.isOn = true;
            LockXToggle.enabled = false;
            LockYToggle.enabled = false;
        }

        public void SetData(LockSpeedData data)
        {
        }

        private void OnLockY(bool arg0)
        {
            _data.IsLockY = arg0;
        }

        private void OnLockX(bool arg0)
        {
            _data.IsLockX = arg0;
        }

        public override void UpdateView()
        {
            LockXToggle.isOn = _data.IsLockX;
            LockYToggle.isOn = _data.IsLockY;
        }

        public override void ClearView()
        {
            LockXToggle.isOn = true;
            LockYToggle.isOn = true;
        }
    }
}
