/*
 * Confirmation dialog for deleting a level. It starts hidden; its owner subscribes to DeleteAction
 * and calls Show. Confirm plays a click sound, raises DeleteAction, then hides. The cancel button
 * plays a cancel sound and hides. A click on the panel's own object hides it without a sound.
 */
using System;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UI.LevelFileListPanel
{
    public class DeleteLevelInfoPanel : MonoBehaviour
    {
        public Button confirmBtn;
        public Button cancelBtn;
        public event Action DeleteAction;
        void Awake()
        {
            // Deactivated at wake so the dialog only appears once Show is called.
            gameObject.SetActive(false);
            UIEventTrigger.Get(gameObject).onClick += OnCancel;
            confirmBtn.onClick.AddListener(OnConfirm);
            cancelBtn.onClick.AddListener(Cancel);
        }

        void OnConfirm()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // Raised before Hide, so handlers run while the dialog is still active. With no
            // subscriber the call is skipped and the dialog still hides.
            DeleteAction?.Invoke();
            Hide();
        }

        void Cancel()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CANCEL);
            OnCancel(null);
        }

        void OnCancel(GameObject @object)
        {
            Hide();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
