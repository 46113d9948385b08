/*
 * A shared tooltip showing a resource's name, size, type and image next to a target RectTransform.
 * The instance registers in Awake and hides once initialization finishes. Show computes a
 * horizontal offset from the target's screen x so the background stays on screen, then places it
 * half the target's height above the target. It fills the texts and sprite and activates itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UgcCore.UICore;
using Script.Manager.Game;

namespace Script.UILogic.Tips
{
    public class TipsInformation : UIMonoBehaviour
    {
        public Text nameText;
        public Image image;
        public Text sizeText;
        public Text typeText;
        public RectTransform backgroundRect;
       
        private void Awake()
        {
            Instance = this;
        }

        public static TipsInformation Instance { get; private set; }

        protected override void OnInited()
        {
            base.OnInited();
            Close();
        }

        public void Show(string nameTxt, string sizeTxt, string typeTxt, Sprite sprite, RectTransform rectTransform, Camera camera)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(camera, rectTransform.position);
            Vector2 pos = Vector2.zero;
            // Same placement rule as Tips. Past the right edge it shifts left by the full width or
            // by half. Near the left edge it keeps 0. Otherwise it centres with -width/2. Screen
            // comparisons are scaled by the canvas ratio, while offsets stay in canvas units.
            if (screenPos.x + backgroundRect.rect.width * _canvas.GetUiScaleRatio() > Screen.width)
            {
                if (screenPos.x + (backgroundRect.rect.width / 2) * _canvas.GetUiScaleRatio() > Screen.width)
                {
                    pos.x = -backgroundRect.rect.width;
                }
                else
                {
                    pos.x = -backgroundRect.rect.width / 2;
                }
            }
            else if (screenPos.x < (backgroundRect.rect.width / 2) * _canvas.GetUiScaleRatio())
            {
                pos.x = 0;
            }
            else if (screenPos.x >= (backgroundRect.rect.width / 2) * _canvas.GetUiScaleRatio())
            {
                pos.x = -backgroundRect.rect.width / 2;
            }
            else
            {
                pos.x = backgroundRect.rect.width / 2;
            }

            backgroundRect.position = rectTransform.position;
            backgroundRect.anchoredPosition += new Vector2(pos.x, rectTransform.rect.height / 2);

            nameText.text = nameTxt;
            image.sprite = sprite;
            sizeText.text = sizeTxt;
            typeText.text = typeTxt;

            this.gameObject.SetActive(true);
        }

        public override int GetLayerIndex()
        {
            return 3;
        }

        public void Close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
