/*
 * Help panel that opens a localized help page from its button and closes when its background is
 * clicked. Each time it is shown, it positions two marker images relative to an element of the
 * main source list panel.
 */
using I2.Loc;
using Script.UILogic.SourceList.PC;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Common
{
    public class EditHelpPanel : CommonPanel 
    {
        public Button button;

        public Button buttonBackground;
        public Image bottom;
        public Image bottomRight;

        protected override void OnInited()
        {
            base.OnInited();

            button.onClick.AddListener(OnHelp);
            buttonBackground.onClick.AddListener(Hide);
        }

        private void OnHelp()
        {
            Application.OpenURL(LocalizationManager.GetTranslation("help_details_url"));
        }

        protected override void OnShow()
        {
            base.OnShow();

            // The anchor is the first child of the parent of the source list's toggle, so the
            // markers follow wherever that layout places it.
            var referencedObject = UIEventDispatcher.GetInstance().GetMainUI<PCSourceListPanel>().commonXToggle.transform.parent.GetChild(0);
            
            if (referencedObject != null)
            {
                var somethingRectTransform = referencedObject.GetComponent<RectTransform>();
                
                // Each image is first moved to the anchor's world position, then shifted by fixed
                // offsets in anchored space: 108 down and 5 right for bottom, and 20 down and 1450
                // right for bottomRight.
                bottom.rectTransform.position = referencedObject.position;
                bottom.rectTransform.anchoredPosition += Vector2.down * (108);
                bottom.rectTransform.anchoredPosition -= Vector2.left * 5;

                bottomRight.rectTransform.position = referencedObject.position;
                bottomRight.rectTransform.anchoredPosition += Vector2.down * (20);
                bottomRight.rectTransform.anchoredPosition += Vector2.right * 1450;
            }
        }
    }
}
