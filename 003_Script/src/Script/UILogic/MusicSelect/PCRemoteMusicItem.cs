/*
 * A row in the remote music list that, when selected, makes sure the track's bytes are cached
 * before previewing it. Play highlights the row. On a cache miss it takes bytes AudioManager
 * already has or downloads them from resourceUrl_1. SaveAudio registers the bytes through
 * HandleFile, converts mp3 cache files to wav and, if the row is still selected, passes the info
 * to MusicEditPanel.Reflash. Durations are kept in milliseconds on both the item data and the
 * saved info, and a zero duration is filled from the loaded clip length.
 */
using System;
using System.IO;
using Script.Manager;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Module.Resource;
using Script.UILogic.Common;
using Script.UILogic.MusicEdit;
using UgcCore.EventCore;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.Enums;

namespace Script.UILogic.MusicSelect
{
    public class PCRemoteMusicItem : MusicItemBase
    {
        public GameObject loading;
        public Text uploader;
        /// <summary>
        /// True between Play and Stop; SaveAudio, which may run after a download finishes, checks
        /// it before showing the preview.
        /// </summary>
        private bool selected;
        /// <summary>
        /// Non-null only while a download is in flight, so DownLoad never starts a second request
        /// for the row.
        /// </summary>
        Downloader downloader;
        protected override void Awake()
        {
            base.Awake();
            loading.gameObject.SetActive(false);
            ConfirmBtn.gameObject.SetActive(false);
            selected = false;
        }

        /// <summary>
        /// The uploader falls back to the account id when the creator name is empty. Remote items
        /// with no known duration that are not cached show a placeholder instead of a zero time.
        /// </summary>
        public override void UpdateView()
        {
            base.UpdateView();
            RemoteMusicItemData musicItemData = Data as RemoteMusicItemData;
            if(uploader)
            {
                uploader.text = string.IsNullOrEmpty(musicItemData.creator) ? musicItemData.accId.ToString() : musicItemData.creator;
            }
            AudioSavedInfo info = AudioManager.GetInstance().GetAudioInfo(Data.AudioType,Data.Key);
            if(Data.Duration == 0 && Data.AudioType == AudioFileInfoType.Remote)
            {
                if(info==null || ResourceModule.IsAudioInCache(info.GetMd5FullName()) == false)
                {
                    DurationText.text = "--:--:--";
                }
            }
        }

        public override void Stop()
        {
            selected = false;
            base.Stop();
            if (uploader)
            {
                uploader.color = Color.white;
                if (normalFont)
                {
                    uploader.font = normalFont;
                }
                uploader.gameObject.SetActive(true);
            }
        }
        public override void Play()
        {
            StartMoveName();
            selected = true;
            // Duration is in milliseconds, so 185000 shows as 185 seconds.
            DurationText.text = TimeUtil.GetTimeFormat((int)Data.Duration / 1000);
            MusicIcon.gameObject.SetActive(true);
            IndexText.gameObject.SetActive(false);
            loading.gameObject.SetActive(false);
            Color color = new Color(255f / 256f, 214f / 256f, 23f / 256f);
            IndexText.color = color;
            NameText.color = color;
            DurationText.color = color;
            if (uploader)
            {
                uploader.color = color;
            }
            if (selectedFont)
            {
                IndexText.font = selectedFont;
                NameText.font = selectedFont;
                DurationText.font = selectedFont;
                if (uploader)
                {
                    uploader.font = selectedFont;
                }
            }   

            AudioSavedInfo info = AudioManager.GetInstance().GetAudioInfo(Data.AudioType,Data.Key);
            
            // On a cache miss, bytes AudioManager already holds under the MD5-plus-extension name
            // are used first, and the network only when it has none.
            if(Data.AudioType == AudioFileInfoType.Remote && (info == null || ResourceModule.IsAudioInCache(info.GetMd5FullName()) == false))
            {
                byte[] data = AudioManager.GetInstance().GetAudioBytes(Data.MD5 + Path.GetExtension(Data.Path),AudioFileInfoType.All);
                if(data!=null)
                {
                    SaveAudio(data);
                    return;
                }
                DownLoad();
                return;
            }
            // From here the track is available, so the preview controls replace the uploader name.
            if(uploader)
            {
                uploader.gameObject.SetActive(false);
            }
            ConfirmBtn.gameObject.SetActive(true);
            PlayIcon.gameObject.SetActive(true);


            UIEventDispatcher.GetInstance().GetMainUI<MusicEditPanel>().Reflash(info);
            if (Data.Duration == 0)
            {
                // The cast applies before the multiplication, so a 93.6 s clip becomes 93 and then
                // 93000 ms.
                Data.Duration = (int)AudioManager.GetInstance().GetLoadedAudioLength() * 1000;
            }
            if (info != null && info.Length == 0)
            {
                info.Length = (int)AudioManager.GetInstance().GetLoadedAudioLength() * 1000;
            }
            DurationText.text = TimeUtil.GetTimeFormat((int)Data.Duration / 1000);
        }

        void DownLoad()
        {
            loading.gameObject.SetActive(true);
            ConfirmBtn.gameObject.SetActive(false);
            if (downloader == null)
            {
                // Handlers are attached to the single downloader, and DeleteAllMusicEvent removes
                // them on completion or error.
                downloader = NetManager.GetInstance().SendDownloadRequest(((Data as RemoteMusicItemData).resourceUrl_1));
                downloader.DownloadCompleteEvent += OnDownloadMusicFileComplete;
                downloader.DownloadProgressEvent += OnMusicFileProcess;
                downloader.DownloadErrorEvent += OnMusicFileError;
            }
        }

        private void OnDownloadMusicFileComplete(Downloader obj)
        {
            loading.gameObject.SetActive(false);

            // Handlers are removed and the downloader dropped before saving, and the bytes then
            // take the same path as the already-held bytes.
            DeleteAllMusicEvent();
            SaveAudio(obj.DownloadData);
        }

        void SaveAudio(byte[] bytes)
        {
            // When no info is found for the key afterwards, for example because HandleFile failed,
            // the row is left unchanged.
            HandleFile(bytes);
            AudioSavedInfo info = AudioManager.GetInstance().GetAudioInfo(Data.AudioType,Data.Key);
            if(info != null)
            {
                DurationText.text = TimeUtil.GetTimeFormat(info.Length / 1000);
                if(info.GetExtension() == ".mp3")
                {
                    string path = GameConfigData.GetAudioCacheFolderPath(info.GetMd5FullName());
                    AudioManager.GetInstance().ConvertMp3ToWav(path);
                }
                // A row deselected while downloading keeps the cached file but does not take over
                // the editor preview.
                if(selected)
                {
                    ConfirmBtn.gameObject.SetActive(true);
                    PlayIcon.gameObject.SetActive(true);
                    MusicIcon.gameObject.SetActive(true);
                    IndexText.gameObject.SetActive(false);
                    if(uploader)
                    {
                        uploader.gameObject.SetActive(false);
                    }

                    UIEventDispatcher.GetInstance().GetMainUI<MusicEditPanel>().Reflash(info);
                    if (info.Length == 0)
                    {
                        Data.Duration = (int)AudioManager.GetInstance().GetLoadedAudioLength() * 1000;
                        info.Length = (int)AudioManager.GetInstance().GetLoadedAudioLength() * 1000;
                        DurationText.text = TimeUtil.GetTimeFormat((int)Data.Duration / 1000);
                    }
                }
            }

        }

        /// <summary>
        /// Returns false for null bytes or any exception. A missing MD5 is computed from the bytes
        /// and Key is rebuilt as Path + "_" + MD5, the key SaveAudio then passes to GetAudioInfo.
        /// </summary>
        private bool HandleFile(byte[] data)
        {
            if (data == null)
            {
                return false;
            }
            string extensionName = Path.GetExtension(Data.Path).ToLower();
            RemoteMusicItemData remoteMusicItemData = Data as RemoteMusicItemData;
            try
            {
                if (string.IsNullOrEmpty(remoteMusicItemData.MD5))
                {
                    remoteMusicItemData.MD5 = SystemUtil.GetMD5(data);
                    remoteMusicItemData.Key = remoteMusicItemData.Path + "_" + remoteMusicItemData.MD5;
                }
                AudioSavedInfo audioInfo = new AudioSavedInfo()
                { 
                    AudioResourceId = remoteMusicItemData.ResourceId,
                    AudioFileType = AudioFileInfoType.Remote, 
                    Name = remoteMusicItemData.Path, 
                    Length = (int)remoteMusicItemData.Duration,
                    Md5 = string.IsNullOrEmpty(remoteMusicItemData.MD5) ? SystemUtil.GetMD5(data) : remoteMusicItemData.MD5,
                    accId = remoteMusicItemData.accId,
                    resourceUrl_1 = remoteMusicItemData.resourceUrl_1,
                    creator = remoteMusicItemData.creator,
                };
                if(remoteMusicItemData.Duration == 0)
                {
                    remoteMusicItemData.Duration = audioInfo.Length;
                }
                return AudioManager.GetInstance().SaveAudio(audioInfo, data);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns early when there is no downloader, so a second call does nothing.
        /// </summary>
        void DeleteAllMusicEvent()
        {
            if (downloader == null) return;
            downloader.DownloadCompleteEvent -= OnDownloadMusicFileComplete;
            downloader.DownloadProgressEvent -= OnMusicFileProcess;
            downloader.DownloadErrorEvent -= OnMusicFileError;
            downloader = null;
        }
        void OnMusicFileProcess(float process)
        {

        }

        /// <summary>
        /// Clearing the downloader lets a later Play start a new download, and a localized prompt
        /// shows for 1.5 seconds.
        /// </summary>
        void OnMusicFileError(string obj)
        {
            DeleteAllMusicEvent();
            loading.gameObject.SetActive(false);
            PromptText.ShowWithKey("level_music_download_failed",PromptTextPosition.Up,1.5f);
        }
    }
}
