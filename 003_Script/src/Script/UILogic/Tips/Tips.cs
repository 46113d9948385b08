/*
 * A shared tooltip for resource items that shows a localized name and details text, plus an icon
 * with its size when the resource has one. Show does nothing while the right-click menu is open.
 * It binds the localization terms and translates the details key, and it closes the tooltip if no
 * translation exists. SetTextShow then picks a horizontal offset that keeps the background on
 * screen and forces a layout pass. It sizes the background to the text's measured height,
 * reserving popWidth extra for the icon area.
 */
using Script.Events;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.UICore;
using Script.UILogic.Common;
using Script.Manager.Config.ConfigData;

namespace Script.UILogic.Tips
{
    public class Tips : UIMonoBehaviour
    {
        public UText uText;
        public RectTransform backgroundRectTransform;
        public RectTransform popTransform;

        public UText uNameText;
        public Text sizeText;
        public Image icon;

        /// <summary>
        /// Resource shown last. SetTextShow reads its Icon to choose between the text-only and the
        /// icon layout.
        /// </summary>
        private IResourceData data;

        /// <summary>
        /// Extra background height reserved for the icon area. popTransform is placed at the
        /// background height minus this value.
        /// </summary>
        float popWidth = 130;
        private float height;

        public static Tips Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            Close();
            uText.text = "";
            // Preferred height of empty text, captured once and used by GetLineCount as the height
            // of one unit.
            height = uText.preferredHeight;
        }

        public void Show(IResourceData resourceData, Camera camera, RectTransform rectTransform)
        {
            if (RightClickSourceInfo.Instance.gameObject.activeSelf)
                return;

            Open();

            data = resourceData;
            SetKey();

            string text = LocalizationManager.GetTranslation(data.Details);

            if (data.Icon == null)
            {
                popTransform.gameObject.SetActive(false);
            }
            else
            {
                popTransform.gameObject.SetActive(true);
                sizeText.text = resourceData.Size;
                icon.sprite = resourceData.Icon;
            }

            // This check comes after the icon setup, so a missing key closes the tooltip with the
            // icon state already changed.
            if (text == null)
            {
                Debug.LogError("丢失多语言KEY-> " + resourceData.Details);
                Close();
                return;
            }
            SetTextShow(text, camera, rectTransform);
        }

        private void SetTextShow(string text, Camera camera, RectTransform rectTransform)
        {
            if (text == null || text.Length == 0)
                return;

            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(camera, rectTransform.position);
            Vector2 pos = Vector2.zero;
            // Picks the x offset from the target's screen x. If the full scaled width would pass
            // the right edge, the tooltip shifts left by the full width when even half would
            // overflow, otherwise by half. Below half the scaled width from the left edge it keeps
            // 0. Otherwise it centres with -width/2. For example, width 300, scale 1 and x 100
            // give 0, while x 900 on a 1920-wide screen gives -150.
            if (screenPos.x + backgroundRectTransform.rect.width * _canvas.GetUiScaleRatio() > Screen.width)
            {
                if (screenPos.x + (backgroundRectTransform.rect.width / 2) * _canvas.GetUiScaleRatio() > Screen.width)
                {
                    pos.x = -backgroundRectTransform.rect.width;
                }
                else
                {
                    pos.x = -backgroundRectTransform.rect.width / 2;
                }
            }
            else if (screenPos.x < (backgroundRectTransform.rect.width / 2) * _canvas.GetUiScaleRatio())
            {
                pos.x = 0;
            }
            else if (screenPos.x >= (backgroundRectTransform.rect.width / 2) * _canvas.GetUiScaleRatio())
            {
                pos.x = -backgroundRectTransform.rect.width / 2;
            }
            else
            {
                pos.x = backgroundRectTransform.rect.width / 2;
            }
            // Forces layout so the text rect and preferredHeight reflect the new term before they
            // size the background.
            Canvas.ForceUpdateCanvases();

            if (data.Icon == null)
            {

                // The background is the text rect's height plus 20, so a text height of 80 gives
                // 100.
                backgroundRectTransform.sizeDelta = new Vector2(backgroundRectTransform.sizeDelta.x, uText.rectTransform.rect.height + 20);
                backgroundRectTransform.position = rectTransform.position;
                backgroundRectTransform.anchoredPosition += new Vector2(pos.x, rectTransform.rect.height / 2);
                uText.rectTransform.localPosition = new Vector3(uText.rectTransform.localPosition.x, uText.preferredHeight, uText.rectTransform.localPosition.z);
            }
            else
            {
                // The icon layout adds popWidth: a preferred height of 80 gives 80 + 20 + 130 =
                // 230.
                backgroundRectTransform.sizeDelta = new Vector2(backgroundRectTransform.sizeDelta.x, uText.preferredHeight + 20 + popWidth);
                backgroundRectTransform.position = rectTransform.position;
                backgroundRectTransform.anchoredPosition += new Vector2(pos.x, rectTransform.rect.height / 2 + 10);
                uText.rectTransform.localPosition = new Vector3(uText.rectTransform.localPosition.x, uText.preferredHeight / 2, uText.rectTransform.localPosition.z);
                popTransform.localPosition = new Vector3(popTransform.localPosition.x, backgroundRectTransform.rect.height - popWidth, popTransform.localPosition.z);
            }
        }

        /// <summary>
        /// Whole number of lines, computed as the current preferred height divided by the
        /// empty-text height from Awake.
        /// </summary>
        private int GetLineCount()
        {
            return (int)(uText.preferredHeight / height);
        }

        private void SetKey()
        {
            // An empty key leaves the previously bound term in place.
            if (!string.IsNullOrEmpty(data.Details))
            {
                uText.SetTerm(data.Details);                
            }
            if (!string.IsNullOrEmpty(data.Name))
            {
                uNameText.SetTerm(data.Name);
            }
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
