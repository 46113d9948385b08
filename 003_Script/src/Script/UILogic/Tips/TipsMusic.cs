using I2.Loc;
using Script.Config.ConfigData;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.UICore;
using Script.Manager.Game;

namespace Script.UILogic.Tips
{
    public class TipsMusic : UIMonoBehaviour
    {
        public Text nameText;
        public Text copyrightText;
        public Text ccText;
        public RectTransform backgroundRectTransform;

        public static TipsMusic Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            Close();
        }

        public void Show(MusicCopyright musicCopyright, Camera camera, RectTransform rectTransform)
        {
            if (RightClickSourceInfo.Instance.gameObject.activeSelf)
                return;

            if (camera == null)
            {
                Close();
            }

            Open();

            nameText.text = LocalizationManager.GetTranslation("music_edit_song") + musicCopyright.Name;
            copyrightText.text = LocalizationManager.GetTranslation("music_tips_copyright_by") + " : " + musicCopyright.Copyright;

            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(camera, rectTransform.position);
            Vector2 pos = Vector2.zero;

            // Fixed right offset of width / 3 * 1.82 of the target, so a 300-wide target gives
            // 182.
            pos.x = rectTransform.rect.width / 3 * 1.82f;

            backgroundRectTransform.position = rectTransform.position;
            backgroundRectTransform.anchoredPosition += new Vector2(pos.x, rectTransform.rect.height / 2);

            ccText.gameObject.SetActive(musicCopyright.IsShow);
        }


        public void Close()
        {
            this.gameObject.SetActive(false);
        }

        private void Open()
        {
            this.gameObject.SetActive(true);
        }

        public override int GetLayerIndex()
        {
            return 3;
        }
    }

}
