/*
 * Panel shown when a level fails upload validation. It reports a fixed 5 MB limit beside the
 * package and image sizes, and its Return button hides it and raises ReturnEvent.
 */
using Script.Manager.Level;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.UploadLevel
{
    public class UploadValidatePanel : MonoBehaviour
    {
        public Text LimitSize;
        public Text CurrentSize;
        public Text ImageSize;

        public Button ReturnBtn;

        public event Action ReturnEvent;

        private void Awake()
        {
            ReturnBtn.onClick.AddListener(OnReturn);
        }

        private void OnReturn()
        {
            Hide();
            ReturnEvent?.Invoke();
        }

        public void Show(LevelValidateResult validateResult)
        {
            gameObject.SetActive(true);
            LimitSize.text = 5f.ToString("f2") + "M";
            // Sizes are bytes converted to megabytes with two decimals, so 6291456 bytes shows as
            // 6.00M.
            CurrentSize.text = (validateResult.PackageSize / 1024f / 1024f).ToString("f2") + "M";
            ImageSize.text = (validateResult.ImageSize / 1024f / 1024f).ToString("f2") + "M";
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
