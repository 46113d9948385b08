/*
 * Edits one ActionData: which animation plays, whether it loops, the loop mode and the loop count.
 * SetBossData fills the action dropdown with the boss's animation names, so ActionState is an
 * index into that list. SetData binds a record and copies it into the widgets, and each widget
 * listener writes changes straight back into that record.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements
{
    public class BossEditActionFieldsPanel : BossEditFieldsPanelBase
    {
        public Dropdown ActionStateList;
        public Toggle IsLoopToggle;
        public Dropdown LoopModeList;
        public InputField LoopCountInput;
        public GameObject LoopModeListField;
        public GameObject LoopCountField;

        public ActionData _data;

        private void Awake()
        {
            List<Dropdown.OptionData> optionData0 = new List<Dropdown.OptionData>();
            // Option order matters: mode 0 is the first entry, and any other mode shows the loop
            // count field.
            optionData0.Add(new Dropdown.OptionData(LocalizationManager.GetTranslation("boss_block_loop_unlimited")));
            optionData0.Add(new Dropdown.OptionData(LocalizationManager.GetTranslation("boss_block_loop_by_count")));
            LoopModeList.options = optionData0;

            ActionStateList.onValueChanged.AddListener(OnActionStateChanged);
            IsLoopToggle.onValueChanged.AddListener(OnIsLoopChanged);
            LoopModeList.onValueChanged.AddListener(OnLoopModechanged);
            LoopCountInput.onEndEdit.AddListener(OnLoopCountChanged);
        }

        public override void SetBossData(BossEditCopyData bossBlockData)
        {
            base.SetBossData(bossBlockData);
            List<Dropdown.OptionData> optionData0 = new List<Dropdown.OptionData>();
            foreach (string animName in _bossData.AnimationList)
            {
                optionData0.Add(new Dropdown.OptionData(animName));
            }
            ActionStateList.options = optionData0;
        }

        private void OnLoopCountChanged(string arg0)
        {
            // Empty text counts as 0; int.Parse throws on text that is not a whole number.
            int count = string.IsNullOrEmpty(arg0) ? 0 : int.Parse(arg0);
            _data.LoopCount = count;
        }

        private void OnLoopModechanged(int arg0)
        {
            _data.LoopMode = arg0;
            LoopCountField.gameObject.SetActive(arg0 != 0);
        }

        private void OnIsLoopChanged(bool arg0)
        {
            _data.IsLoop = arg0;
            SetLoopVisible();
        }

        private void OnActionStateChanged(int arg0)
        {
            _data.ActionState = arg0;
        }

        /// <summary>
        /// Setting Dropdown.value or Toggle.isOn fires their listeners when the value changes,
        /// which write the same values back. SetLoopVisible runs last because the toggle's listener
        /// reads LoopModeList before its value has been set.
        /// </summary>
        public override void UpdateView()
        {
            ActionStateList.value = _data.ActionState;
            IsLoopToggle.isOn = _data.IsLoop;
            LoopModeList.value = _data.LoopMode;
            LoopCountInput.text = _data.LoopCount.ToString();
            SetLoopVisible();
        }

        /// <summary>
        /// The mode list appears only while looping, and the count field only while looping with a
        /// non-zero mode.
        /// </summary>
        private void SetLoopVisible()
        {
            LoopModeListField.SetActive(_data.IsLoop);
            LoopCountField.SetActive(_data.IsLoop && LoopModeList.value != 0);
        }

        public void SetData(ActionData data)
        {
            _data = data;
            UpdateView();
        }

        public override void ClearView()
        {
        }
    }
}
