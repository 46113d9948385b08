/*
 * A music list entry for locally stored songs that adds a delete button, which is visible only
 * while the entry is playing. Pressing the button opens an OK/Cancel alert. Only an OK answer
 * raises DeleteLevelEvent with the item itself, and the actual removal is left to whoever listens.
 */
using System;
using Script.Config;
using Script.Manager.GameAudio;
using Script.Manager.Storage;
using Script.Module.Resource;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.MusicSelect
{
    public class LocalMusicItem : MusicItemBase
    {
        public Button Delete;
        public event Action<LocalMusicItem> DeleteLevelEvent;

        protected override void Awake()
        {
            base.Awake();
            Delete.onClick.AddListener(OnDeleteLevel);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clears every subscriber so that no handler is invoked or referenced after the item
            // is destroyed.
            DeleteLevelEvent = null;
        }

        private void OnDeleteLevel()
        {
            Alert.ShowWithKey("music_select_confirm_delete", AlertShowType.OK_Cancel, null, OnConfirm);
        }

        private void OnConfirm(AlertCloseType obj)
        {
            if (obj == AlertCloseType.OK)
            {
                DeleteLevelEvent?.Invoke(this);
            }
        }

        public override void Play()
        {
            base.Play();
            Delete.gameObject.SetActive(true);
        }

        public override void Stop()
        {
            base.Stop();
            Delete.gameObject.SetActive(false);
        }
    }
}
