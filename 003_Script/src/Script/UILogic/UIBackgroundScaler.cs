/*
 * Runs once in Awake. It reads the screen pixel size and compares the screen aspect ratio with the
 * background image's rect ratio. When the screen is narrower than the image, it enlarges the image
 * uniformly so its height reaches the screen height. Scaling only ever enlarges the image; an
 * image that already covers the screen size is left as it is.
 */
using System;
using Script.Manager.Config;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic
{
    /// <summary>
    /// group背景自适应改变组件，将背景长宽比缩放成画布需要的长宽比。无缝衔接
    /// </summary>
    public class UIBackgroundScaler : MonoBehaviour
    {
        /// <summary>
        /// Falls back to the Image on this object when not assigned in the Inspector.
        /// </summary>
        public Image BackgroundImage;
        
        Vector2 _canvasSize;
        void Awake()
        {
            if (BackgroundImage == null)
            {
                BackgroundImage = GetComponent<Image>();
            }

            // Stored in a field because ScaleByHeight and ScaleByWidth both read it.
            _canvasSize = DataConfigManager.GetInstance().GetScreenPixelDimensions();
            float canvasRatio = _canvasSize.x / _canvasSize.y;
            float backGroungWidth = BackgroundImage.rectTransform.rect.width;
            float backGroungHeight = BackgroundImage.rectTransform.rect.height;
            float currentBackgroungRatio = backGroungWidth / backGroungHeight;
            // Example: a 1920x1080 image (ratio 1.78) on a 1080x2340 screen (ratio 0.46) takes
            // this branch. The Epsilon check keeps equal ratios out.
            if (Math.Abs(currentBackgroungRatio - canvasRatio) > float.Epsilon && canvasRatio < currentBackgroungRatio)
            {
                ScaleByHeight();
                return;
            }
        }

        void ScaleByHeight()
        {
            // The ratio above comes from rect, while scaling uses sizeDelta. The two match only
            // when the image's anchors coincide.
            Vector2 size = BackgroundImage.rectTransform.sizeDelta;
            // Example: sizeDelta 1920x1080 with a screen height of 2340 gives a scale of about
            // 2.17, so the size becomes about 4160x2340 and keeps its ratio.
            float UIScale = _canvasSize.y / size.y;
            // A scale of 1 or less means the image already reaches the screen height, so it is
            // never shrunk.
            if (UIScale <= 1f)
            {
                return;
            }
            BackgroundImage.rectTransform.sizeDelta = UIScale * size;
        }

        /// <summary>
        /// Same as ScaleByHeight, but scales so the width reaches the screen pixel width.
        /// </summary>
        void ScaleByWidth()
        {
            Vector2 size = BackgroundImage.rectTransform.sizeDelta;
            float UIScale = _canvasSize.x / size.x;
            if (UIScale <= 1f)
            {
                return;
            }
            BackgroundImage.rectTransform.sizeDelta = UIScale * size;
        }
    }
}
