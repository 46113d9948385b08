/*
 * Downloads a remote level and then its music, and shows loading, failure and success states while
 * doing so. A download event or a retry checks the network, asks the server for the level address,
 * shows the panel and streams the level through a Downloader. When that finishes, the data is
 * saved through the remote level handler and the music step begins. The music step finishes at
 * once if the audio is built in, stored locally or cached. Otherwise it sends a music resource
 * command, and the reply arrives through ProcessMessage and starts a second Downloader. Both
 * stages share the downloader field and the current list item, and OnHide clears the item.
 */
using System.IO;
using Script.Module.Resource;
using Newtonsoft.Json.Linq;
using Script.Config.ConfigData;
using Script.Events;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Manager.Storage;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;
using EventCore = UgcCore.EventCore;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UILogic.RemoteLevel
{
    public class DownloadRemoteLevelPanel : CommonPanel, INetCallbackHandler
    {
        public GameObject objLoadingImage;
        public GameObject objLoading;
        public GameObject objFail;
        public GameObject objSuccess;

        /// <summary>
        /// Shared by the level and music stages. Each stage attaches its own handlers and detaches
        /// them through DeleteAllLevelEvent or DeleteAllMusicEvent before the field is reused.
        /// </summary>
        private Downloader downloader;
        public Text textProcess;
        public Button startGameBtn;
        public Button returnBtn;
        public Button retryBtn;
        public UText textInfo;
        public LoadPrompt loadPrompt;
        public Button DeleteBtn;

        /// <summary>
        /// Music address taken from the server reply in ProcessMessage and read by
        /// DownloadMusicFile.
        /// </summary>
        private string resourceUrl;


        /// <summary>
        /// Item being downloaded. Either download event sets it; retry, start and both download
        /// stages read it, and OnHide sets it back to null.
        /// </summary>
        private IRemoteLevelListItem _remoteLevelListItemBase;
        private DownloadRemoteLevelAddressRequest _downloadRemoteLevelAddressRequest;


        /// <summary>
        /// All four state objects start hidden. Registering with NetManager routes MusicResource
        /// command replies and errors to ProcessMessage and ProcessError.
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();
            startGameBtn.onClick.AddListener(OnStartGame);
            returnBtn.onClick.AddListener(OnReturn);
            retryBtn.onClick.AddListener(OnRetry);

            objLoadingImage.SetActive(false);
            objLoading.SetActive(false);
            objFail.SetActive(false);
            objSuccess.SetActive(false);

            _uiEventCenter.AddEventListener(DownLoadRemoteLevelEvent.DownloadRemoteLevel, OnDownLoadRemoteLevel);
            _uiEventCenter.AddEventListener(DownLoadRemoteLevelEvent.DownloadRemoteMusic, OnDownloadMusic);

            NetManager.GetInstance().RegisterHandler(this);

            // One request object is reused for every Download call.
            _downloadRemoteLevelAddressRequest = new DownloadRemoteLevelAddressRequest();
            DeleteBtn.onClick.AddListener(OnDelete);
        }

        /// <summary>
        /// Does the same as return: it plays the return sound and hides the panel, and removes
        /// nothing.
        /// </summary>
        private void OnDelete()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
            Hide();
        }

        private void OnReturn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
            Hide();
        }

        public override bool OnKeyDown(string keyString)
        {
            return false;
        }

        /// <summary>
        /// The item is stored before downloading because DownloadLevelInfo and the completion
        /// handlers read it from the field.
        /// </summary>
        private void OnDownLoadRemoteLevel(EventCore.CoreEvent obj)
        {
            var downLoadRemoteLevelEvent = (DownLoadRemoteLevelEvent) obj;
            _remoteLevelListItemBase = downLoadRemoteLevelEvent.RemoteLevelItem;
            Download(_remoteLevelListItemBase.GetRemoteLevelInfo());
        }


        /// <summary>
        /// Retries with the stored item, which is only set while a download event has been handled
        /// and the panel has not been hidden since.
        /// </summary>
        private void OnRetry()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            Download(_remoteLevelListItemBase.GetRemoteLevelInfo());
        }

        private void OnStartGame()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);

            // Hands the downloaded item to listeners through RemoteLevelDownloaded before the
            // panel closes.
            _uiEventCenter.DispatchEvent(new PlayRemoteLevelEvent(PlayRemoteLevelEvent.RemoteLevelDownloaded,
                _remoteLevelListItemBase));
            Hide();
        }

        protected override void OnShow()
        {
            // Without a current item the panel does not show, and neither does the load prompt.
            if (_remoteLevelListItemBase == null)
                return;
            base.OnShow();
            loadPrompt.Show();
        }

        protected override void OnHide()
        {
            base.OnHide();
            loadPrompt.Hide();
            _remoteLevelListItemBase = null;
        }


        /// <summary>
        /// 下载资源
        /// </summary>
        /// <param name="info"></param>
        public void Download(RemoteLevelInfo info)
        {
            //检查网络并且获取下载地址
            if (!(NetManager.GetInstance().IsNetWorkAvailable()))
            {
                Alert.ShowWithKey("net_connect_fail", AlertShowType.Return);
                return;
            }

            // The panel only appears once the success callback has a non-empty gameUrl_1; it then
            // starts the download with progress reset to 0% and only the loading objects visible.
            _downloadRemoteLevelAddressRequest.Send(info, (levelInfo, message) =>
            {
                if (string.IsNullOrEmpty(message.gameUrl_1))
                {
                    // An empty address counts as a failure even though the request itself
                    // succeeded, so the panel stays hidden.
                    Alert.Show("请求关卡下载地址失败:" + message);
                    return;
                }

                Show();
                DownloadLevelInfo(message.gameUrl_1);
                textProcess.text = "0%";
                objLoadingImage.SetActive(true);

                objLoading.SetActive(true);
                objFail.SetActive(false);

                objSuccess.SetActive(false);
            }, (levelInfo, message) => { Alert.Show("请求关卡下载地址失败:" + message); });
        }

        /// <summary>
        /// Passes the level info along with the request so the completion handler can read it back
        /// from ParamsObject[0].
        /// </summary>
        private void DownloadLevelInfo(string address)
        {
            textInfo.SetTerm("level_downloading");
            downloader = NetManager.GetInstance().SendDownloadRequest(address, _remoteLevelListItemBase.GetRemoteLevelInfo());
            downloader.DownloadCompleteEvent += OnDownloadLevelComplete;
            downloader.DownloadProgressEvent += OnLevelInfoProcess;
            downloader.DownloadErrorEvent += OnLevelInfoError;
        }

        /// <summary>
        /// A failed level download detaches the level handlers, closes the panel and shows an
        /// alert; there is no retry state here.
        /// </summary>
        private void OnLevelInfoError(string obj)
        {
            DeleteAllLevelEvent();
            Hide();
            Alert.ShowWithKey("level_download_failed");
        }

        private void OnLevelInfoProcess(float process)
        {
            // Progress runs from 0 to 1 and is truncated; for example, 0.456 becomes 45 and shows
            // as "45%".
            textProcess.text = $"{(int) (process * 100)}%";
        }

        private void OnDownloadLevelComplete(Downloader obj)
        {
            // Null or empty data is reported to LevelManager as a failed download of this item's
            // id.
            if (obj.DownloadData == null || obj.DownloadData.Length == 0)
            {
                LevelManager.GetInstance().DownloadRemoteLevelFailed(_remoteLevelListItemBase.GetRemoteLevelInfo().id.ToString());
                Hide();
                Alert.ShowWithKey("level_download_failed");
                return;
            }

            // Without a RemoteLevelInfo parameter, a failure prompt shows at the top for 1.5
            // seconds, and the panel stays open.
            if (!(obj.ParamsObject[0] is RemoteLevelInfo remoteLevelInfo))
            {
                PromptText.ShowWithKey("level_download_failed", PromptTextPosition.Up, 1.5f);
                LevelManager.GetInstance().DownloadRemoteLevelFailed(_remoteLevelListItemBase.GetRemoteLevelInfo().id.ToString());
                return;
            }

            // Detaches before saving so this downloader no longer reaches the level handlers; the
            // music stage may reuse the field next.
            DeleteAllLevelEvent();

            var remoteLevelHandler = LevelManager.GetInstance().GetHandler<RemoteLevelHandler>(LevelLoader.LevelType.Remote);
            // Saves under the level id. A failed save closes the panel; a successful one reports
            // completion to LevelManager and then moves on to the music.
            if (!remoteLevelHandler.SaveRemoteLevel(remoteLevelInfo.id.ToString(), obj.DownloadData))
            {
                Hide();
                Alert.ShowWithKey("level_download_failed");
                return;
            }
            else
            {
                LevelManager.GetInstance().DownloadRemoteLevelComplete(remoteLevelInfo.id.ToString());
            }

            //下载音乐
            DownloadMusic(remoteLevelInfo.id.ToString());
        }

        /// <summary>
        /// Called only from level download callbacks, after DownloadLevelInfo has set the
        /// downloader.
        /// </summary>
        private void DeleteAllLevelEvent()
        {
            downloader.DownloadCompleteEvent -= OnDownloadLevelComplete;
            downloader.DownloadProgressEvent -= OnLevelInfoProcess;
            downloader.DownloadErrorEvent -= OnLevelInfoError;
        }


        /// <summary>
        /// Music-only entry: it shows the panel and downloads music only when the item has level
        /// info.
        /// </summary>
        private void OnDownloadMusic(EventCore.CoreEvent eve)
        {
            var itemEvent = (DownLoadRemoteLevelEvent) eve;
            _remoteLevelListItemBase = itemEvent.RemoteLevelItem;
            Show();
            if (_remoteLevelListItemBase.GetRemoteLevelInfo() != null)
                DownloadMusic(_remoteLevelListItemBase.GetRemoteLevelInfo().id.ToString());
        }


        /// <summary>
        /// Checks in order: built-in audio known to AudioManager, a file in local storage, then the
        /// cache under the md5 name. A match on any check shows success without a network call.
        /// </summary>
        private void DownloadMusic(string remoteId)
        {
            var levelInfo = LevelManager.GetInstance().GetHandler<RemoteLevelHandler>(LevelLoader.LevelType.Remote)
                .GetLevelInfo(remoteId);
            var fileName = levelInfo.AudioSavedInfoData.GetMd5FullName();
            if (levelInfo.AudioSavedInfoData.AudioFileType == AudioFileInfoType.Internal
                && AudioManager.GetInstance().HasAudioFile(fileName))
            {
                ShowComplete();
                return;
            }

            // With needCheckMd5 false, a file found in local storage completes at once.
            bool needCheckMd5 = false;
            if (LocalStorageManager.GetInstance().IsAudioExist(fileName))
            {
                if (!needCheckMd5)
                {
                    ShowComplete();
                    return;
                }

                if (ResourceModule.IsAudioInCache(Path.GetFileNameWithoutExtension(fileName) + ".wav"))
                {
                    ShowComplete();
                    return;
                }
            }

            if (ResourceModule.IsAudioInCache(fileName))
            {
                ShowComplete();
                return;
            }
            // When the audio is found nowhere, loading is shown and the music resource is
            // requested; the reply comes back through ProcessMessage because GetCmdId returns
            // MusicResource.
            textProcess.text = "0%";
            objLoadingImage.SetActive(true);
            objLoading.SetActive(true);
            objFail.SetActive(false);
            objSuccess.SetActive(false);
            var messageObject = new GetRemoteAudioMessage();
            messageObject.resourceId = levelInfo.AudioSavedInfoData.AudioResourceId;
            NetManager.GetInstance().SendCmdRequest(messageObject);
        }

        /// <summary>
        /// Detaches first, then caches the data under the md5 full name of the level's audio, which
        /// it looks up again from the handler by id.
        /// </summary>
        private void OnDownloadMusicFileComplete(Downloader obj)
        {
            DeleteAllMusicEvent();

            if (!(obj.ParamsObject[0] is RemoteLevelInfo remoteLevelInfo))
            {
                OnMusicFileError("下载失败");
                return;
            }

            var levelInfo = LevelManager.GetInstance().GetHandler<RemoteLevelHandler>(LevelLoader.LevelType.Remote)
                .GetLevelInfo(remoteLevelInfo.id.ToString());

            ResourceModule.SaveAudioToCache(obj.DownloadData, levelInfo.AudioSavedInfoData.GetMd5FullName());

            ShowComplete();
        }

        /// <summary>
        /// 显示下载完成
        /// </summary>
        private void ShowComplete()
        {
            // Leaves objFail as it is; each stage hides it when loading starts.
            objSuccess.SetActive(true);
            objLoadingImage.SetActive(false);
            objLoading.SetActive(false);
        }

        public override int GetLayerIndex()
        {
            return (int) CommonPanelLayer.Prompt;
        }

        public CmdId GetCmdId()
        {
            return CmdId.MusicResource;
        }

        /// <summary>
        /// Shows the failure state with the server's message and detaches any music handlers.
        /// </summary>
        public bool ProcessError(int code, string errorMessage)
        {
            OnMusicFileError(errorMessage);
            DeleteAllMusicEvent();
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            DeleteAllMusicEvent();
            // An empty reply closes the panel and shows the download failure alert.
            if (!message.HasValues)
            {
                Hide();
                Alert.ShowWithKey("level_download_failed");
                return;
            }

            //music
            resourceUrl = message["resourceUrl_1"].ToString();

            //检查音乐是否已经存在
            if (ResourceModule.IsAudioInCache(message["resourceName"].ToString()))
            {
                // If the audio is already cached under the resource name the server reports, no
                // file is downloaded.
                ShowComplete();
                return;
            }

            DownloadMusicFile();
        }

        /// <summary>
        /// Uses the current item's level info as the parameter that OnDownloadMusicFileComplete
        /// checks.
        /// </summary>
        private void DownloadMusicFile()
        {
            textInfo.SetTerm("level_music_downloading");
            downloader = NetManager.GetInstance().SendDownloadRequest(resourceUrl, _remoteLevelListItemBase.GetRemoteLevelInfo());
            downloader.DownloadCompleteEvent += OnDownloadMusicFileComplete;
            downloader.DownloadProgressEvent += OnMusicFileProcess;
            downloader.DownloadErrorEvent += OnMusicFileError;
        }

        private void DeleteAllMusicEvent()
        {
            // The guard matters because a reply or an error can arrive before any downloader has
            // been created, for example on the music-only path.
            if (downloader == null) return;
            downloader.DownloadCompleteEvent -= OnDownloadMusicFileComplete;
            downloader.DownloadProgressEvent -= OnMusicFileProcess;
            downloader.DownloadErrorEvent -= OnMusicFileError;
        }

        private void OnMusicFileProcess(float process)
        {
            textProcess.text = $"{(int) (process * 100)}%";
        }

        /// <summary>
        /// A music failure keeps the panel open and shows the fail state, while a level failure
        /// closes the panel.
        /// </summary>
        private void OnMusicFileError(string obj)
        {
            DeleteAllMusicEvent();

            objFail.SetActive(true);
            objLoadingImage.SetActive(false);
            objLoading.SetActive(false);
        }
    }
}
