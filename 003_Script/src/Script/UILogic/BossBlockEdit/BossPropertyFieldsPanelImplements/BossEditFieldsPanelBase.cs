/*
 * Common base for the boss editor's property panels: it stores the boss data passed to
 * SetBossData, shows or hides the panel's GameObject, and leaves UpdateView and ClearView to each
 * subclass.
 */
using UnityEngine;

namespace Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements
{
    [DisallowMultipleComponent]
    public abstract class BossEditFieldsPanelBase : MonoBehaviour
    {
        protected BossEditCopyData _bossData;
        public abstract void UpdateView();
        public abstract void ClearView();
        public void Show()
        {
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        public virtual void SetBossData(BossEditCopyData bossBlockData)
        {
            _bossData = bossBlockData;
        }
    }
}
