/*
 * Single on-screen prompt that shows a short text at a chosen height of the camera view and plays
 * a tween on it. Initialization stores the instance in a static field, records the text's starting
 * font size and hides it, so every static Show or ShowWithKey call needs a PromptText to have been
 * initialized first. The key-based path sets a localization term with parameters, while the
 * obsolete path sets raw text. Both convert a fraction of the view height to a canvas point, then
 * activate the prompt and restart the tween with the requested duration.
 */
using System;
using DG.Tweening;
using Script.Events;
using Script.Module.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Common
{
    [DisallowMultipleComponent]
    public class PromptText : GameUIMono
    {
        public UText ScreenText;
        public DOTweenAnimation dOTweenAnimation;
        private static PromptText _promptText;
        private RectTransform _transform;
        /// <summary>
        /// Static, so the restored size is the one recorded by the last instance initialized.
        /// </summary>
        private static int orginalFontSize;
        private float duration = 1.5f;
        
        protected override void OnInited()
        {
            base.OnInited();
            _promptText = this;
            _transform = _promptText.GetComponent<RectTransform>();
            orginalFontSize = ScreenText.fontSize;
            Hide();
        }
        
        [Obsolete]
        public static void Show(string text, float screenPercent  = 0.5f, float duration = 1.5f)
        {
            screenPercent = Mathf.Clamp(screenPercent, 0, 1);
            _promptText.duration = duration;
            _promptText.ShowTextAtPoint(text, screenPercent);
            // The font size is reset after the text is placed, undoing any enlargement left by an
            // earlier call.
            _promptText.ScreenText.fontSize = orginalFontSize;
        }

        public static void ShowWithKey(string textKey, PromptTextPosition positionDefine = PromptTextPosition.Up, float duration = 1.5f, params string[] keyParams)
        {
            // Center maps to 0.5, Up to 0.8 and Down to 0.3 of the view height; any other value
            // keeps 0.5.
            float screenPercent = 0.5f;
            switch (positionDefine)
            {
                case PromptTextPosition.Center:
                    screenPercent = 0.5f;
                    break;
                case PromptTextPosition.Up:
                    screenPercent = 0.8f;
                    break;
                case PromptTextPosition.Down:
                    screenPercent = 0.3f;
                    break;
            }

            ShowWithKey(textKey, screenPercent, duration, keyParams);
        }

        public static void ShowWithKey(string textKey, int addfontSize, PromptTextPosition positionDefine = PromptTextPosition.Up, float duration = 1.5f, params string[] keyParams)
        {
            ShowWithKey(textKey, positionDefine, duration, keyParams);
            // The size is raised after the prompt is already showing; for example, a base of 24
            // with addfontSize 4 gives 28 until Hide or Close resets it.
            _promptText.ScreenText.fontSize = orginalFontSize + addfontSize;
        }

        public static void Close()
        {
            // Unity's overloaded bool check on the instance lets Close be called before any prompt
            // exists or after it was destroyed.
            if (_promptText)
            {
                _promptText.Hide();
                _promptText.ScreenText.fontSize = orginalFontSize;
            }
        }

        public static void ShowWithKey(string textKey, float screenPercent, float duration = 1.5f, string[] keyParams = null)
        {
            // The fraction is clamped to 0..1 so the prompt stays within the view vertically.
            screenPercent = Mathf.Clamp(screenPercent, 0, 1);
            _promptText.duration = duration;
            _promptText.SetTermAtPoint(textKey, keyParams, screenPercent);
        }
        
        private void SetTermAtPoint(string textKey, string[] keyParams, float heightPercent)
        {
            // The key is written as plain text before SetTerm hands it to localization with its
            // parameters.
            ScreenText.text = textKey;
            ScreenText.SetTerm(textKey,keyParams);

            Vector2 localPoint;

            var cameraBound = _gameApplication.AppCamera.GetViewBounds();
            
            float verticalCenter= cameraBound.center.x;
            // The target is the horizontal middle of the view at y = bottom + height × fraction;
            // for a view starting at y = -5 with height 10 and fraction 0.8, the target y is 3.
            float verticalTargetPos = cameraBound.y + cameraBound.height * heightPercent;

            var targetScreenPosition = _gameApplication.AppCamera.GetScreenPointFromWorldPosition(new Vector2(verticalCenter, verticalTargetPos));
            // The world point goes to screen space and then to a local point on the canvas, which
            // becomes the anchored position.
            _canvas.ScreenPointToUIPoint(targetScreenPosition, out localPoint, null);


            _transform.anchoredPosition = localPoint;
            
            Show();
        }

        private void Show()
        {
            _promptText.gameObject.SetActive(true);
            _promptText.dOTweenAnimation.duration = duration;
            // The tween is rebuilt so the new duration is used, then restarted from the beginning
            // so repeated prompts replay in full.
            _promptText.dOTweenAnimation.CreateTween();
            _promptText.dOTweenAnimation.DORestart();
            _promptText.dOTweenAnimation.DOPlay();
        }
        
        private void ShowTextAtPoint(string text, float heightPercent)
        {
            ScreenText.text = text;

            Vector2 localPoint;

            var cameraBound = _gameApplication.AppCamera.GetViewBounds();
            
            float verticalCenter= cameraBound.center.x;
            float verticalTargetPos = cameraBound.y + cameraBound.height * heightPercent;

            var targetScreenPosition = _gameApplication.AppCamera.GetScreenPointFromWorldPosition(new Vector2(verticalCenter, verticalTargetPos));
            _canvas.ScreenPointToUIPoint(targetScreenPosition, out localPoint, null);


            _transform.anchoredPosition = localPoint;
            
            Show();
        }

        private void Hide()
        {
            gameObject.SetActive(false);
            ScreenText.fontSize = orginalFontSize;
        }

        public override int GetLayerIndex()
        {
            return (int)UILayerIndex.jTips;
        }
    }
}
