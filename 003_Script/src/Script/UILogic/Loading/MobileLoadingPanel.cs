/*
 * Drives the status text and prompts of the mobile loading screen while MobileResourceLoader
 * checks versions, downloads packages and files, and unpacks them. The panel removes itself once
 * the game's UI is ready. SetManager subscribes handlers to the loader's events and to
 * GameManager.GameModuleInited. Most handlers only write a status string, but the two size
 * handlers may wait on a confirmation dialog before telling the loader to continue. When loading
 * completes, the loader handlers are dropped and the panel listens for "ui_added" to stay on top.
 * After all modules and then all UIs are initialised, that listener is removed and the object
 * destroyed 0.2 seconds later.
 */
using System.Collections;
using I2.Loc;
using Script.DataAnalysis;
using Script.Manager.Game;
using Script.Module;
using Script.Module.Loading;
using Script.Module.UI;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Loading {
    public class MobileLoadingPanel : MonoBehaviour {
        public UText InfomationText;
        /// <summary>
        /// Set only in SetManager. RemoveEvent and the download handlers dereference it, so
        /// SetManager must have succeeded first.
        /// </summary>
        private MobileResourceLoader _loadingManager;
        public LoadingAlert AlertPanel;
        private RectTransform _rectTransform;
        #region 事件方法
        // Start is called before the first frame update
        void Start() {
            _rectTransform = GetComponent<RectTransform>();
            // With no network, closing the alert quits the application, and the status term below
            // is still set meanwhile.
            if (!Script.Manager.Net.NetManager.GetInstance().IsNetWorkAvailable()) {
                AlertPanel.Show("未检测到网络连接，点击退出游戏", AlertShowType.Return, closeType => {
                    Application.Quit();
                });
            }

            InfomationText.SetTerm("loading_request_version");
        }
        /**
         * 绑定事件 
         */
        public void SetManager(LoadingManagerBase loadingManagerBase) {
            // The as-cast returns null for any other LoadingManagerBase subclass. The method then
            // subscribes nothing, not even GameModuleInited, so the panel is never destroyed by
            // this class.
            _loadingManager = loadingManagerBase as MobileResourceLoader;
            if (_loadingManager == null) {
                return;
            }

            _loadingManager.LoadCompleteEvent += OnLoadingComplete;
            _loadingManager.RequestRemoteVersionEvent += OnRequestRemoteVersion;
            _loadingManager.RequestRemoteVersionFailedEvent += OnRequestRemoteVersionFailed;
            _loadingManager.RequestResPackageInfoEvent += OnRequestPackageInfo;
            _loadingManager.RequestResPackageInfoComplete += OnRequestResPackageInfoComplete;
            _loadingManager.DownloadResPackageEvent += OnDownloadResPackage;
            _loadingManager.DownloadResPackageProgressEvent += OnLoadResPackageProgress;
            _loadingManager.DownloadResPackageCompleteEvent += OnLoadResPackageComplete;
            _loadingManager.DownloadResPackageErrorEvent += OnLoadResPackageError;
            _loadingManager.DownloadResFileEvent += OnStartDownloadResFile;
            _loadingManager.DownloadResFileProgressEvent += OnDownloadFileProgress;
            _loadingManager.DownloadResFileCompleteEvent += OnDownloadFileComplete;
            _loadingManager.DownloadResFileErrorEvent += OnDownloadFileError;
            _loadingManager.UnpackResPackageEvent += OnUnpack;
            _loadingManager.UnpackCompleteEvent += OnUnpackComplete;
            _loadingManager.NoNewVersionEvent += OnNoNewVersion;
            // RemoveEvent does not undo this subscription; OnAllModuleInited removes it itself on
            // first call.
            GameManager.GetInstance().GameModuleInited += OnAllModuleInited;
        }

        private void OnNoNewVersion() {
            SetText("无新版本");
        }

        private void OnDownloadFileError() {
            SetText("资源更新出错");
        }

        private void OnDownloadFileComplete() {
            SetText("资源文件更新完毕");
        }

        private void OnDownloadFileProgress(float progress) {
            // Progress is treated as a 0–1 fraction and rounded up. For example, 0.423 becomes
            // 42.3 and shows as 43%.
            SetText("正在更新资源文件:" + Mathf.Ceil(progress * 100) + "%");
        }

        private void OnStartDownloadResFile(DownloadRes obj) {
            // Integer division truncates to whole MiB, so 25.9 MiB becomes 25. The threshold is
            // exclusive, so anything under 21 MiB updates without asking.
            long totalSizeM = obj.TotalSize / (1024 * 1024);
            if (totalSizeM > 20) {
                // Cancel tells the loader to skip the update; every other close type starts it.
                AlertPanel.Show("资源更新大小为" + totalSizeM + "M，是否下载",AlertShowType.OK_Cancel,type => {
                    if (type == AlertCloseType.Cancel) {
                        _loadingManager.RefuseUpdateRes();
                    } else {
                        _loadingManager.UpdateRes();
                    }
                });
            } else {
                _loadingManager.UpdateRes();
            }
        }

        private void OnLoadResPackageError() {
            SetText("资源包下载出错");
        }

        private void OnLoadResPackageComplete() {
            SetText("资源包下载完毕");
        }

        private void OnRequestRemoteVersionFailed() {
            SetText("请求远程版本信息失败");
        }

        private void OnRequestResPackageInfoComplete(ResPackageInfo obj) {
            SetText("请求资源包信息完毕");
            // Same truncation as for resource files, with a 30 MiB threshold for asking first.
            long totalSizeM = obj.Size / (1024 * 1024);
            if (totalSizeM > 30) {
                // The analytics call happens only when the download prompt is shown.
                DataAnalysisCenter.Instance.OnShowDownLoadRes();
                AlertPanel.Show("资源包大小为：" + totalSizeM + "M,是否下载？", AlertShowType.OK_Cancel,
                    closeType => {
                        // Cancel quits the game and only OK starts the download; any other close
                        // type calls neither.
                        if (AlertCloseType.Cancel == closeType) {
                            Application.Quit();
                        } else if (closeType == AlertCloseType.OK) {
                            _loadingManager.LoadResPackage(obj);
                        }
                    });
            } else {
                _loadingManager.LoadResPackage(obj);
            }
        }

        private void OnDownloadResPackage() {
            SetText("开始下载资源包");
        }

        private void OnRequestPackageInfo() {
            SetText("正在请求资源包信息");
        }
        #endregion
        #region 业务方法
        private void SetText(string txt) {
            InfomationText.text = txt;
        }

        /// <summary>
        /// Only -1 and 0 change the text; any other result leaves the current message.
        /// </summary>
        private void OnRequestVersionResult(int result) {
            if (result == -1) {
                InfomationText.SetTerm("loading_request_version_fail");
            } else if (result == 0) {
                InfomationText.SetTerm("loading_no_new_version");
            } 
        }

        /// <summary>
        /// Must list the same events as SetManager, apart from GameModuleInited, or handlers will
        /// stay attached to the loader.
        /// </summary>
        private void RemoveEvent() {
            _loadingManager.LoadCompleteEvent -= OnLoadingComplete;
            _loadingManager.RequestRemoteVersionEvent -= OnRequestRemoteVersion;
            _loadingManager.RequestRemoteVersionFailedEvent -= OnRequestRemoteVersionFailed;
            _loadingManager.RequestResPackageInfoEvent -= OnRequestPackageInfo;
            _loadingManager.RequestResPackageInfoComplete -= OnRequestResPackageInfoComplete;
            _loadingManager.DownloadResPackageEvent -= OnDownloadResPackage;
            _loadingManager.DownloadResPackageProgressEvent -= OnLoadResPackageProgress;
            _loadingManager.DownloadResPackageCompleteEvent -= OnLoadResPackageComplete;
            _loadingManager.DownloadResPackageErrorEvent -= OnLoadResPackageError;
            _loadingManager.DownloadResFileEvent -= OnStartDownloadResFile;
            _loadingManager.DownloadResFileProgressEvent -= OnDownloadFileProgress;
            _loadingManager.DownloadResFileCompleteEvent -= OnDownloadFileComplete;
            _loadingManager.DownloadResFileErrorEvent -= OnDownloadFileError;
            _loadingManager.UnpackResPackageEvent -= OnUnpack;
            _loadingManager.UnpackCompleteEvent -= OnUnpackComplete;
            _loadingManager.NoNewVersionEvent -= OnNoNewVersion;
        }

        private void OnUnpack() {
            InfomationText.SetTerm("loading_unpack");
        }

        private void OnUnpackComplete() {
            InfomationText.text = "资源解压完毕，正在准备进入游戏";
        }

        private void OnLoadResPackageProgress(float obj) {           
            // Same rounding-up percentage as OnDownloadFileProgress.
            InfomationText.text = "正在下载资源包:" + Mathf.Ceil(obj * 100) + "%";
        }

        private void OnRequestRemoteVersion() {
            InfomationText.SetTerm("loading_request_version");
        }

        private void OnLoadPackageError() {
            InfomationText.SetTerm("loading_source_failed");
        }

        private void OnLoadRes() {
            InfomationText.SetTerm("loading_start_load");
        }

        private void OnLoadingComplete() {
            SetText("正在准备进入游戏");
            // Detaching here stops any later loader events from overwriting the final message.
            RemoveEvent();
            // From now on, each "ui_added" event moves this panel to the last sibling, keeping it
            // drawn over UI created during initialisation.
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().AddEventListener("ui_added", OnUIAdded);
        }
        private void OnUIAdded(CoreEvent coreEvent) {
            _rectTransform.SetAsLastSibling();
        }
        private void OnAllModuleInited() {
            // One-shot handler: it unsubscribes itself, then waits for UIModule to report that all
            // UIs are ready.
            GameManager.GetInstance().GameModuleInited -= OnAllModuleInited;
            GameManager.GetInstance().GetModule<UIModule>().AllUIInitedEvent += OnAllUIInited;
        }

        private void OnAllUIInited() {
            GameManager.GetInstance().GetModule<UIModule>().AllUIInitedEvent -= OnAllUIInited;
            // The listener is removed before destruction so the UI event center no longer calls
            // OnUIAdded on a destroyed panel.
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().RemoveListener("ui_added", OnUIAdded);
            StartCoroutine(DelayDestroy());
        }
        private IEnumerator DelayDestroy() {
            // WaitForSeconds uses scaled time, so a time scale of zero would hold the panel on
            // screen.
            yield return new WaitForSeconds(.2f);
            Destroy(gameObject);
        }
        #endregion
    }
}
