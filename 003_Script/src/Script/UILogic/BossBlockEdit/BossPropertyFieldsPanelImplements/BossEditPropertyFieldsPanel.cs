/*
 * Edits the boss's hit points and reward count as whole numbers. The panel binds a
 * BossEditCopyData and writes each field back when editing of its input ends, with empty text
 * meaning 0. ClearView only resets the text to 0 and leaves the data unchanged.
 */
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements
{
    public class PropertyData
    {
        public int HP;
        public int RewardCount;
    }

    public class BossEditPropertyFieldsPanel : BossEditFieldsPanelBase
    {
        public InputField HPInput;
        public InputField RewardInput;

        private BossEditCopyData _data;

        private void Awake()
        {
            HPInput.onEndEdit.AddListener(OnHPInputEnd);
            RewardInput.onEndEdit.AddListener(OnRewardEnd);
        }

        private void OnRewardEnd(string arg)
        {
           // int.Parse throws on text that is not a whole number.
           _data.RewardCount = string.IsNullOrEmpty(arg)?0:int.Parse(arg);
        }

        private void OnHPInputEnd(string arg)
        {
            _data.HP = string.IsNullOrEmpty(arg)? 0:int.Parse(arg);
        }

        public void SetData(BossEditCopyData data)
        {
            _data = data;
            UpdateView();
        }

        public override void UpdateView()
        {
            HPInput.text = _data.HP.ToString();
            RewardInput.text = _data.RewardCount.ToString();
        }

        public override void ClearView()
        {
            HPInput.text = "0";
            RewardInput.text = "0";
        }
    }
}
