/*
 * Reports a PC resource loader's progress as localized status text and removes itself once the
 * game's UI is ready. SetManager subscribes handlers that each switch InfomationText to a term for
 * the current stage: version request, download, unpack, errors or completion. On completion the
 * stage handlers are dropped and the panel keeps itself frontmost as UIs are added. After the game
 * manager reports its modules ready and the UI module reports all UIs ready, that listener is
 * removed and the panel is destroyed 0.5 s later.
 */
using Script.Module.Loading;
using Script.Manager.Game;
using Script.Module.UI;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Loading
{
	public class LoadingPanel : MonoBehaviour
	{
		public UText InfomationText;
		public Text ErrText;
		
		private PCResourceLoader _loadingManager;

		void Start()
		{
			InfomationText.SetTerm("loading_request_version");
		}

		public void SetManager(LoadingManagerBase loadingManagerBase)
		{
			_loadingManager = loadingManagerBase as PCResourceLoader;
			// Other loader types leave the panel unsubscribed, so it keeps the initial term and
			// never destroys itself.
			if (_loadingManager == null)
			{
				return;
			}
			
			_loadingManager.LoadCompleteEvent += OnLoadingComplete;
			_loadingManager.LoadResPackageEvent += OnLoadRes;
			_loadingManager.LoadResPackageErrorEvent += OnLoadPackageError;
			_loadingManager.RequestRemoteVersionEvent += OnRequestRemoteVersion;
			_loadingManager.RequestRemoteVersionResultEvent += OnRequestVersionResult;
			_loadingManager.LoadResProgressEvent += OnLoadResProgress;
			_loadingManager.UnpackCompleteEvent += OnUnpackComplete;
			_loadingManager.UnPackEvent += OnUnpack;
			GameManager.GetInstance().GameModuleInited += OnAllModuleInited;
		}

		/// <summary>
		/// A result of -1 shows the failure term and puts the loader's message in ErrText, 0 shows
		/// the no-new-version term, and any other value leaves the text as it was.
		/// </summary>
		void OnRequestVersionResult(int result,string message)
		{
			if (result == -1)
			{
				InfomationText.SetTerm("loading_request_version_fail");
				ErrText.text = message;
			}
			else
			{
				if (result == 0)
				{
					InfomationText.SetTerm("loading_no_new_version");
				} 
			}
		}

		void RemoveEvent()
		{
			_loadingManager.LoadCompleteEvent -= OnLoadingComplete;
			_loadingManager.LoadResPackageEvent -= OnLoadRes;
			_loadingManager.LoadResPackageErrorEvent -= OnLoadPackageError;
			_loadingManager.RequestRemoteVersionEvent -= OnRequestRemoteVersion;
			_loadingManager.LoadResProgressEvent -= OnLoadResProgress;
			_loadingManager.UnpackCompleteEvent -= OnUnpackComplete;
			// RequestRemoteVersionResultEvent is not removed here, so the panel keeps receiving
			// version results.
			_loadingManager.UnPackEvent -= OnUnpack;
		}

		void OnUnpack()
		{
			InfomationText.SetTerm("loading_unpack");
		}

		void OnUnpackComplete()
		{
			InfomationText.SetTerm("loaded_complete");
		}

		/// <summary>
		/// The progress value is ignored; only the downloading term is shown.
		/// </summary>
		void OnLoadResProgress(float obj)
		{
			InfomationText.SetTerm("loaded_downloading");
		}

		void OnRequestRemoteVersion()
		{
			InfomationText.SetTerm("loading_request_version");
		}

		void OnLoadPackageError()
		{
			InfomationText.SetTerm("loading_source_failed");
		}

		void OnLoadRes()
		{
			InfomationText.SetTerm("loading_start_load");
		}

		void OnLoadingComplete()
		{
			RemoveEvent();
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().AddEventListener("ui_added", OnUIAdded);
		}
		
		void OnUIAdded(CoreEvent coreEvent)
		{
			// Last sibling keeps the panel drawn above the UI just added.
			GetComponent<RectTransform>().SetAsLastSibling();
		}

		void OnAllModuleInited()
		{
			GameManager.GetInstance().GameModuleInited -= OnAllModuleInited;
			var uiModule = GameManager.GetInstance().GetModule<UIModule>();
			uiModule.AllUIInitedEvent += OnAllUIInited;
		}

		void OnAllUIInited()
		{
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().RemoveListener("ui_added", OnUIAdded);
			var uiModule = GameManager.GetInstance().GetModule<UIModule>();
			uiModule.AllUIInitedEvent -= OnAllUIInited;
			StartCoroutine(DelayDestroy());
		}

		System.Collections.IEnumerator DelayDestroy()
		{
			yield return new WaitForSeconds(0.5f);
			Destroy(gameObject);
		}
	}
}
