/*
 * Builds the application's UI layer: it creates the panel and main UI controllers on the app
 * canvas and loads UI entries from config in two phases. Entries flagged for preload are added at
 * init and tracked by id until each reports "ui_added". Then AllUIInitedEvent fires and the
 * remaining entries are added one per fixed update. Along the way, editor panels are mapped to the
 * object types they edit, mouse presses play a click effect, and after login the module listens to
 * network events to show a waiting prompt and retry-or-quit alerts. Key input passes through the
 * rotation prompt check, the panel controller and then the main UI controller.
 */
using System;
using System.Collections.Generic;
using Script.Events;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Manager.Object;
using Script.Module.Account;
using Script.Module.Effects;
using Script.UILogic;
using Script.UILogic.Common;
using Script.UILogic.Component;
using Script.UILogic.MainUILogic;
using UgcCore.EventCore;
using UgcCore.EventCore.EventImplements;
using UgcCore.GameApplicationCore;
using UgcCore.ResourcesCore;
using UgcCore.TimerCore;
using UgcCore.UICore;
using UnityEngine;

namespace Script.Module.UI
{
    public class UIModule : GameModuleBase
    {
        private UICanvas _uiCanvas;
        private EditorPanelController _panelController;
        private MainUIController _mainUiController;
        /// <summary>
        /// Ids of preloaded UI still waiting for their "ui_added" event; set to null once they have
        /// all arrived.
        /// </summary>
        private List<int> _uiIdList;
        public bool _allUIInited;
        /// <summary>
        /// Maps an object type to the first edit panel that declared it; later panels for the same
        /// type are ignored.
        /// </summary>
        private Dictionary<ObjectType, EditCommonPanel> _editObjectPanels;
        private EffectModule _effectModule;
        private bool _handleNetError;//当前收见是否该处理断网逻辑
        /// <summary>
        /// Non-preloaded UI ids, consumed front to back by OnSecondLoad.
        /// </summary>
        private List<int> _secondLoadList;
        public event Action AllUIInitedEvent;

        protected override void OnInited()
        {
            base.OnInited();
            _editObjectPanels = new Dictionary<ObjectType, EditCommonPanel>();
            _uiCanvas = _gameApplication.AppUiCanvas;
            _panelController = new EditorPanelController();
            _panelController.Init(_uiCanvas);
            _mainUiController = new MainUIController();
            _mainUiController.Init(_uiCanvas);
            _uiCanvas.GetUiEventCenter().AddEventListener("ui_added", OnUiAdded);
            // Runs every frame; it depends on _effectModule, which is assigned only in
            // OnModuleInited.
            Timer.AddUpdateEvent(OnCheckTouchEffect);
            _gameManager.GameModuleInited += OnModuleInited;
            // Runs last, after the "ui_added" listener is registered, so the preload events it
            // triggers reach OnUiAdded.
            InitUIWhenLoading();
        }

        private void OnCheckTouchEffect(float obj)
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                _effectModule.PlayCameraEffect(EffectDefine.ClickScreenEffect,Input.mousePosition,CameraEffectDepthDefine.Top,true);
            }
        }

        private void OnLevelQuitPlay()
        {
            _handleNetError = true;
        }

        private void OnLevelPlay()
        {
            _handleNetError = false;
        }

        private void OnModuleInited()
        {
            // Unsubscribes itself at once, so the lookups and login/logout subscriptions below
            // happen only on the first notification.
            _gameManager.GameModuleInited -= OnModuleInited;
            _effectModule = GetModule<EffectModule>();
            GetModule<AccountModule>().LoginSuccessedEvent += OnHandleEvent;
            GetModule<AccountModule>().LogoutEvent += OnLogout;
        }

        private void OnLogout()
        {
            _handleNetError = false;
            // Detaches every network handler that AddEvent attached, so alerts stop after logout
            // until the next login.
            RemoveEvent();
        }

        private void AddEvent()
        {
            NetManager.GetInstance().NetworkUnavailableEvent += OnNetworkUnavailable;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
            NetManager.GetInstance().UserSessionNullEvent += OnUserSessionNull;
            NetManager.GetInstance().NetworkSendEvent += OnSendData;
            NetManager.GetInstance().NetworkReceiveEvent += OnReceiveData;
            NetManager.GetInstance().ReceiveDataErrorEvent += OnReceiveError;
        }

        private void RemoveEvent()
        {
            NetManager.GetInstance().NetworkUnavailableEvent -= OnNetworkUnavailable;
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            NetManager.GetInstance().UserSessionNullEvent -= OnUserSessionNull;
            NetManager.GetInstance().NetworkSendEvent -= OnSendData;
            NetManager.GetInstance().NetworkReceiveEvent -= OnReceiveData;
            NetManager.GetInstance().ReceiveDataErrorEvent -= OnReceiveError;
        }

        private void OnReceiveError()
        {
            PromptWaiting.Hide();
        }

        private void OnReceiveData()
        {
            PromptWaiting.Hide();
        }

        private void OnUserSessionNull()
        {
            PromptText.Show("与服务器链接丢失，正在重新登陆", 0.8f, 3f);
            // A lost session shows a short notice and triggers a relogin through AccountModule.
            GetModule<AccountModule>().ReLogin();
        }

        private void OnNetworkSendError()
        {
            PromptWaiting.Hide();
            // Inside a started level, cancel quits the level; outside one, cancel clears the
            // pending send queue. In both cases OK resends.
            if (LevelManager.GetInstance().IsLevelStarted)
            {
                Alert.Show("网络连接出错,点击确定重试，点击取消退出等待面板", AlertShowType.OK_Cancel, type =>
                {
                    if (type == AlertCloseType.OK)
                    {
                        NetManager.GetInstance().ReSend();
                    }
                    else
                    {
                        LevelManager.GetInstance().QuitLevel();
                    }
                }, AlertStyle.Default);
                return;
            }

            Alert.Show("网络连接出错,点击确定重试，点击取消退出等待面板", AlertShowType.OK_Cancel, type =>
            {
                if (type == AlertCloseType.OK)
                {
                    NetManager.GetInstance().ReSend();
                }
                else
                {
                    NetManager.GetInstance().ClearQueue();
                }
            }, AlertStyle.Default);
        }

        private void OnHandleEvent()
        {
            _handleNetError = true;
            // Each successful login sets the error flag and subscribes the network handlers;
            // OnLogout removes them again.
            AddEvent();
        }

        private void OnSendData()
        {
            PromptWaiting.Show(0.5f);
        }

        private void OnNetworkUnavailable()
        {
            // Network-unavailable alerts appear only between login and logout.
            if(!_handleNetError) return;
            if (LevelManager.GetInstance().IsLevelStarted)
            {
                Alert.Show("当前设备没有网络链接，请检查网络设置,点击确定重试，点击取消退出关卡", AlertShowType.OK_Cancel,
                    HandleUnavailableEvent, AlertStyle.Default);
                return;
            }
                    
            // Outside a level the alert only offers a return button and has no callback, so
            // nothing is resent.
            Alert.Show("当前设备没有网络链接，请检查网络设置", AlertShowType.Return, null, AlertStyle.Default);
        }

        private void HandleUnavailableEvent(AlertCloseType type)
        {
            if (type == AlertCloseType.OK)
            {
                NetManager.GetInstance().ReSend();
            }
            else
            {
                LevelManager.GetInstance().QuitLevel();
            }
        }

        private void OnUiAdded(CoreEvent obj)
        {
            UIAddedEvent e = obj as UIAddedEvent;
            if(!e) return;
            // Every added UI, tracked or not, still goes through AddToEditPanels.
            if (_uiIdList.Contains(e.Id))
            {
                _uiIdList.Remove(e.Id);
            }

            AddToEditPanels(e.UiMonoBehaviour);

            // Only when the last preloaded id has arrived does the first phase finish, for example
            // after the third of three preloaded entries.
            if (_uiIdList.Count != 0) return;
            FirstLoadComplete();
        }

        private void AddToEditPanels(UIMonoBehaviour ui)
        {
            if (ui is EditCommonPanel editCommonPanel)
            {
                if (!editCommonPanel) return; 
                if(editCommonPanel.GetObjectTypes() == null) return;
                foreach (var objectType in editCommonPanel.GetObjectTypes())
                {
                    if (!_editObjectPanels.ContainsKey(objectType))
                    {
                        _editObjectPanels.Add(objectType, editCommonPanel);
                    }
                }
            }
        }

        private void FirstLoadComplete()
        {
            // The listener is swapped to SecondLoad because _uiIdList is now null and SecondLoad
            // never reads it.
            _uiIdList = null;
            _allUIInited = true;
            _uiCanvas.GetUiEventCenter().RemoveListener("ui_added", OnUiAdded);
            _uiCanvas.GetUiEventCenter().AddEventListener("ui_added", SecondLoad);
            AllUIInitedEvent?.Invoke();
            //由于添加一个界面随便占用一帧，这里把剩余界面放到固定刷新里面去加载 来减少第一次登陆的加载时长s
            Timer.AddFixedUpdateEvent(OnSecondLoad);
        }

        /// <summary>
        /// Handles "ui_added" after the first phase and only registers edit panels.
        /// </summary>
        private void SecondLoad(CoreEvent obj)
        {
            UIAddedEvent e = obj as UIAddedEvent;
            if(!e) return;
            AddToEditPanels(e.UiMonoBehaviour);
        }

        private void OnSecondLoad(float obj)
        {
            // Removes itself once the queue is empty; for example, three deferred ids are added on
            // three fixed ticks and the handler is removed on the fourth.
            if (_secondLoadList.Count == 0)
            {
                Timer.RemoveFixedUpdateEvent(OnSecondLoad);
                return;
            }

            int uiId = _secondLoadList[0];
            AddUI(uiId);
            _secondLoadList.RemoveAt(0);
        }

        public bool IsAllUIInited()
        {
            return _allUIInited;
        }

        public bool OnKeyDown(string keyString)
        {
            // False while the rotation prompt is shown, and also when an open panel consumed the
            // key; true only after the main UI controller received it.
            if (PromptRotation.IsShow) return false;
            if (!_panelController.OnKeyDown(keyString)) return false;
            _mainUiController.OnKeyDown(keyString);
            return true;
        }

        public bool OnKeyHeld(string keyString)
        {
            if (PromptRotation.IsShow) return false;
            // Held keys are reported as free only when no prompt and no panel is showing.
            if (_panelController.HasPanelShown()) return false;
            return true;
        }

        public bool OnKeyUp(string keyString)
        {
            if (PromptRotation.IsShow) return false;
            if (!_panelController.OnKeyUp(keyString)) return false;
            _mainUiController.OnKeyUp(keyString);
            return true;
        }

        private void InitUIWhenLoading()
        {
            List<UIResourceItemData> resourceDatas = GetManager<DataConfigManager>().GetUiConfigData().UiResourceItemDatas;
            _uiIdList = new List<int>();
            _secondLoadList = new List<int>();
            foreach (var resource in resourceDatas)
            {
                // Entries without IsPreLoad are queued for the second phase and are not added
                // here.
                if (!resource.IsPreLoad)
                {
                    _secondLoadList.Add(resource.Id);
                    continue;
                }
                
                _uiCanvas.AddUI(resource.Id);
                _uiIdList.Add(resource.Id);
            }
        }

        public void AddUI(int sourceId)
        {
            _uiCanvas.AddUI(sourceId);
        }

        public EditorPanelController GetPanelController()
        {
            return _panelController;
        }

        public void ShowEditPanel(ObjectType objectType,IPanelEditableObject editableObject)
        {
            // Object types with no registered edit panel are ignored.
            if (_editObjectPanels.TryGetValue(objectType, out EditCommonPanel panel))
            {
                panel.Show(editableObject);
            }
        }
    }
}
