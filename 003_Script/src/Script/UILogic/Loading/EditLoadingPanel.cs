/*
 * Keeps a loading prompt visible while an editor resource loader works, then removes itself.
 * SetManager subscribes to the loader's completion and to the game manager's module-ready event.
 * Completion makes the panel stay frontmost as UIs are added. Module readiness leads to waiting
 * for all UIs, after which that listener is dropped and the panel is destroyed 0.5 s later.
 */
using Script.Manager.Game;
using Script.Module.Loading;
using Script.Module.UI;
using UgcCore.EventCore;
using UnityEngine;

namespace Script.UILogic.Loading
{
	public class EditLoadingPanel : MonoBehaviour
	{
		public LoadPrompt _loadPrompt;

		private EditorResourceLoader _loadingManager;

		void Start()
		{
			_loadPrompt.Init();
			_loadPrompt.Show();
		}

		void OnDestroy()
		{
			_loadPrompt.Hide();
		}

		public void SetManager(LoadingManagerBase loadingManagerBase)
		{
			// Any other loader type leaves the panel unsubscribed, so it never destroys itself.
			_loadingManager = loadingManagerBase as EditorResourceLoader;
			if (_loadingManager == null)
			{
				return;
			}

			_loadingManager.LoadCompleteEvent += OnLoadingComplete;
			GameManager.GetInstance().GameModuleInited += OnAllModuleInited;
		}

		void RemoveEvent()
		{
			_loadingManager.LoadCompleteEvent -= OnLoadingComplete;
		}

		void OnLoadingComplete()
		{
			RemoveEvent();
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().AddEventListener("ui_added", OnUIAdded);
		}
		
		void OnUIAdded(CoreEvent coreEvent)
		{
			// Moving to last sibling draws the panel over the UI just added.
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
			var uiModule = GameManager.GetInstance().GetModule<UIModule>();
			uiModule.AllUIInitedEvent -= OnAllUIInited;
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().RemoveListener("ui_added", OnUIAdded);
			StartCoroutine(DelayDestroy());
		}

		System.Collections.IEnumerator DelayDestroy()
		{
			yield return new WaitForSeconds(0.5f);
			Destroy(gameObject);
		}
	}
}
