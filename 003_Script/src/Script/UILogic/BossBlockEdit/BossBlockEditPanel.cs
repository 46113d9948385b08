/*
 * Edit panel for boss objects. It accepts Boss and EditableBoss objects and keeps the edit data as
 * BossBlockData. On show it passes the edited object to the AnimationPanel on the same GameObject,
 * and the close button closes that panel before hiding this one.
 */
using DG.Tweening;
using Script.Events;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UgcCore.EventCore;
using UgcCore.ObjectCore;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Script.UILogic.BossBlockEdit
{
    public class BossBlockEditPanel : EditCommonPanel
    {
        private BossBlockData _bossData;


        //Boss编辑数据与操作相关的方法

        public override void SetObjectData(IPanelEditableObject objectEditable)
        {
            base.SetObjectData(objectEditable);
            // The `as` cast leaves _bossData null when the edit data is not a BossBlockData.
            _bossData = _editData as BossBlockData;
        }

        protected override void OnShow()
        {
            base.OnShow();
            GetComponent<AnimationPanel>().Open((Manager.Object.ObjectLogic.BossBlock)_editObject);
        }

        public override Manager.Object.ObjectType[] GetObjectTypes()
        {
            return new[]
            {
                Manager.Object.ObjectType.Boss,
                Manager.Object.ObjectType.EditableBoss,
            };
        }

        public void HandleOnCloseBtnClick()
        {
            GetComponent<AnimationPanel>().Close();
            Hide();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }
    }
}
