/*
 * Result panel for a run's progress, rewards and, once a revive checkpoint has been reached, a
 * revive choice with a countdown. Listeners are added when a level starts and removed on quit. The
 * new-best event stores rewards and progress and shows the panel, unless a level-up is pending, in
 * which case the NewProcess level-up hide shows it. Without a revive option, a two-second timer
 * replays the level. With one, Refresh starts a countdown on ReviveImage2 that switches to the
 * Again state when it runs out or Back is pressed, and a revive sends a request whose response
 * calls ReviveModule.Revive.
 */
using Script.Events;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Module;
using Script.Module.Ads;
using Script.Module.Revive;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
namespace Script.UILogic.CheckpointCompletePanel
{
    public class NewProcessPanel:CommonPanel
    {
        public Text ReviveText;
        public GameObject TitleGo1;
        public GameObject TitleGo2;
        public Text TitleText2;
        public GameObject TitleGo3;
        public Text processText;
        public Text coinText;
        public Image coinImage;
        public Text expText;
        public Text powerText;
        public Button BackBtn;
        public Button ReviveBtn;
        public Text ReviveTitleText;
        public Text ReviveBtnText;
        public Button AgainBtn;

        public Image ReviveImage1;
        public Image ReviveImage2;
        
        private int AddGold;
        private int AddExp;
        private int CurPower;
        private int MaxPower;
        private int OldProcess;
        private int NewProcess;

        private UgcCore.TimerCore.TimerDelay _delaClose;
        private bool _isRevive;
        private bool _isAgain;

        private Net.NetResponseHandler<Net.ReviveCallbackMessage> _reviveResponse;

        public GameObject pc;
        public GameObject mobile;
        public Button pcShare;
        public Button mobileShare;
        public Button mobileAds;

        public Text mobileAdsReviveCount;
        protected override void OnInited()
        {
            base.OnInited();
      
            LevelManager.GetInstance().LevelPlayEvent += OnLevelPlay;
            LevelManager.GetInstance().LevelReplayEvent += OnLevelReplay;
            LevelManager.GetInstance().LevelPlayQuitEvent += OnLevelPlayQuit;
            BackBtn.onClick.AddListener(OnBack);
            ReviveBtn.onClick.AddListener(OnRevive);
            pcShare.onClick.AddListener(OnShare);
            mobileShare.onClick.AddListener(OnShare);
            AgainBtn.onClick.AddListener(OnAgain);
            mobileAds.onClick.AddListener(OnAdsPlay);
            // Built once: two seconds after Start, OnDelaClose replays the level unless OnHide
            // stops it first.
            _delaClose = new UgcCore.TimerCore.TimerDelay(2f, OnDelaClose);
            coinImage.sprite = Module.Resource.ResourceModule.GetCurrencyIcon(Module.Currency.CurrencyType.Coin);

            // The share group starts hidden until Refresh decides.
            SetShareAndAds(false);
        }

        private void OnAdsPlay()
        {
            Debug.Log("onAdsPlay");
            _gameManager.GetModule<AdsModule>().Show();
        }

        private void OnLevelPlay()
        {
            AddListener();
        }

        private void OnLevelReplay()
        {
            // A replay started elsewhere closes this panel.
            Hide();
        }

        public void OnLevelPlayQuit()
        {
            RemoveListener();
        }

        private void AddListener()
        {
            _uiEventCenter.AddEventListener("LevelNewBestEvent.NewBestEvent", OnNewBest);
            _uiEventCenter.AddEventListener("LevelUpEvent.Hide", OnLevelUpHide);
            
            // The revive response handler is created only on the first run and kept, so its
            // success listener is attached once.
            if (_reviveResponse == null)
            {
                _reviveResponse = new Net.NetResponseHandler<Net.ReviveCallbackMessage>(Manager.Net.CmdId.ReviveMessage);
                _reviveResponse.OnSuccessEvent += OnReviveCallback;
            }
            
            GameManager.GetInstance().GetModule<GameRequestModule>().OnShareCallback += OnShareCallback;
        }

        private void RemoveListener()
        {
            _uiEventCenter.RemoveListener("LevelNewBestEvent.NewBestEvent", OnNewBest);
            _uiEventCenter.RemoveListener("LevelUpEvent.Hide", OnLevelUpHide);
            GameManager.GetInstance().GetModule<GameRequestModule>().OnShareCallback -= OnShareCallback;
        }
    
        private void OnNewBest(UgcCore.EventCore.CoreEvent obj)
        {
            Events.NewBestData data = (obj as Events.LevelNewBestEvent).Data;
            // Only Internal levels carry an adventure callback message with coin, exp and power;
            // other types show no reward rows.
            if (data.Type == Manager.Level.LevelLoader.LevelType.Internal)
            {
                Net.AdventureLevelCallbackMessage msg = data.Message as Net.AdventureLevelCallbackMessage;
                AddGold = msg.coin;
                AddExp = msg.addExp;
                CurPower = msg.hp;
            }
            else
            {
                AddGold = 0;
                AddExp = 0;
                CurPower = 0;
            }

            OldProcess = data.OldProgress;
            MaxPower = data.Power;
            NewProcess = data.CurrentProcess;
            // Revive is offered only when at least one revive checkpoint has been triggered during
            // the run.
            _isRevive = _gameManager.GetModule<ReviveModule>().GetTriggeredCheckPointCount() > 0;
            if (!data.IsLevelUp)
            {
                // Without revive the auto-replay timer starts; with revive the player chooses.
                if(!_isRevive) _delaClose.Start();
                Show();
            }
        }

        private void OnLevelUpHide(UgcCore.EventCore.CoreEvent obj)
        {
            if ((obj as LevelUpEvent).Data.Type == LevelUpType.NewProcess)
            {
                if(!_isRevive) _delaClose.Start();
                Show();
            }
        }

        private void OnReviveCallback(Net.ReviveCallbackMessage message)
        {
            _gameManager.GetModule<ReviveModule>().Revive();
        }

        private void OnShareCallback(Net.GetShareCallbackMessage data)
        {
            if (Manager.Config.DataConfigManager.GetInstance().GetConfigData<Config.ConfigData.ShareConfigData>("share_data").GetShareData(data.id)
                    .ShareRewardType1 == 401)
            {
                // When the shared item's first reward type is 401, the returned point value
                // replaces the account's revive points and the count is redrawn.
                Manager.Game.GameManager.GetInstance().GetModule<Module.Account.AccountModule>().CurrentAccount.roleData.relivePoint = data.point;
                Refresh();
            }
        }

        private void OnBack()
        {
            // Back works in two steps: the first press stops the countdown, empties ReviveImage2
            // and reveals Again; once _isAgain is set, a press resumes and then quits the level.
            if (_isAgain)
            {
                Hide();
                AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
                LevelManager.GetInstance().ResumeLevel();
                LevelManager.GetInstance().QuitLevel();
            }
            else
            {
                _isAgain = true;
                ReviveImage1.fillAmount = 1;
                ReviveImage2.fillAmount = 0;
                AgainBtn.gameObject.SetActive(true);
                CancelInvoke("OnDelaRevive");
            }
        }

        private void OnRevive()
        {
            // A revive needs at least one revive point; otherwise an alert says revives are used
            // up and sharing gives more.
            if (_gameManager.GetModule<ReviveModule>().GetRevivePoint() > 0)
            {
                Hide();
                SendGetReviveRequest();
            }
            else
            {
                Component.Alert.Show("复活次数已用完，可通过分享获得！", Component.AlertShowType.Return);
            }
        }

        private void SendGetReviveRequest()
        {
            // Spends one point per revive, matching the 1 written on the revive button; the
            // response arrives in OnReviveCallback.
            Manager.Net.NetManager.GetInstance().SendCmdRequest(new Manager.Net.GetReviveMessage
            {
                point = 1
            });
        }


        private void OnShare()
        {
            _uiEventCenter.DispatchEvent(new ShareEvent("ShareEvent.ShowEvent", new ShareEventData
            {
                Type = (int)ShareType.OnFail
            }));
        }

        private void OnAgain()
        {
            Hide();
            LevelManager.GetInstance().ReplayLevel();
        }

        private void OnDelaRevive()
        {
            // Each tick removes 0.01 of fill, so at one tick per 0.1 s a full ring lasts about 100
            // ticks, roughly ten seconds, before the Again state is entered.
            float v = ReviveImage2.fillAmount - 0.01f;
            if (v < 0f)
            {
                _isAgain = true;
                AgainBtn.gameObject.SetActive(true);
                CancelInvoke("OnDelaRevive");
                return;
            }
            
            ReviveImage2.fillAmount = v;
        }

        private void Refresh()
        {
            if (AddGold <= 0)
            {
                coinText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                coinText.transform.parent.gameObject.SetActive(true);
                coinText.text = $"+{AddGold}";
            }
            if (AddExp <= 0)
            {
                expText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                expText.transform.parent.gameObject.SetActive(true);
                expText.text = $"+{AddExp}";
            }
            if (CurPower <= 0)
            {
                powerText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                powerText.transform.parent.gameObject.SetActive(true);
                powerText.text = $"-{CurPower}";
            }
            processText.text = $"{NewProcess}%";
            ReviveText.text = _gameManager.GetModule<ReviveModule>().GetRevivePoint().ToString();
            int maxRightColumn = LevelManager.GetInstance().GetCurrentLevelStageData().MaxRightColumn;
            // Title 1 marks a new best. Title 2 applies when an earlier best between 0 and 100
            // exclusive was not reached: with OldProcess 60, NewProcess 40 and MaxRightColumn 500,
            // floor(500 × 20 × 0.01) gives 100 metres to go. Title 3 covers the rest, such as
            // equal progress or an old best of 0 or 100.
            if (NewProcess > OldProcess)
            {
                TitleGo1.SetActive(true);
                TitleGo2.SetActive(false);
                TitleGo3.SetActive(false);
            }
            else
            {
                if (OldProcess > 0 && OldProcess > NewProcess && OldProcess < 100)
                {
              
                    TitleGo1.SetActive(false);
                    TitleGo2.SetActive(true);
                    TitleGo3.SetActive(false);
                    int AllValue = Mathf.FloorToInt(maxRightColumn * (OldProcess - NewProcess) * 0.01f);
                    TitleText2.text = $"还有  {AllValue}  米创造新纪录";
                }
                else
                {
                    TitleGo1.SetActive(false);
                    TitleGo2.SetActive(false);
                    TitleGo3.SetActive(true);
                }
            }

            // Defaults follow _isRevive; the revive branch below may override them depending on
            // remaining points.
            BackBtn.gameObject.SetActive(_isRevive);
            ReviveBtn.gameObject.SetActive(_isRevive);
            ReviveCheckPoint lastTriggeredPoint = _gameManager.GetModule<ReviveModule>().GetLastTriggeredPoint();
            if (lastTriggeredPoint != null)
            {
                // The last revive point's x over MaxRightColumn as a whole percent: x 250 in a
                // 500-column stage gives 50%.
                ReviveTitleText.text = $"从上一个复活点（{((int) (lastTriggeredPoint.GetPosition().x / maxRightColumn * 100))}%）复活吗？";
            }

            ReviveBtnText.text = 1.ToString();
            SetShareAndAds(_isRevive);
            AgainBtn.gameObject.SetActive(_isRevive);
            
            if (_isRevive)
            {
                // With points left, the revive button shows and the countdown starts. With none,
                // revive hides, share and Again show, and _isAgain is set so Back quits at once.
                if (_gameManager.GetModule<ReviveModule>().GetRevivePoint() > 0)
                {
                    _isAgain = false;
                    ReviveImage1.fillAmount = 1;
                    ReviveImage2.fillAmount = 1;
                    ReviveBtn.gameObject.SetActive(true);
                    SetShareAndAds(false);
                    AgainBtn.gameObject.SetActive(false);
               
                    ShowShareButton();
                }
                else
                {
                    _isAgain = true;
                    ReviveBtn.gameObject.SetActive(false);
                    SetShareAndAds(true);
                    AgainBtn.gameObject.SetActive(true);
                }
            }
        }

        private void SetShareAndAds(bool isActive)
        {
            // Only the pc group follows the flag; the mobile group is always hidden.
            pc.SetActive(isActive);
            mobile.SetActive(false);
        }

      

        private void ShowShareButton()
        {
            // OnDelaRevive runs immediately and then every 0.1 s until the countdown ends, Back is
            // pressed or OnHide cancels it.
            InvokeRepeating("OnDelaRevive", 0f, 0.1f);
        }

        protected override void OnShow()
        {
            base.OnShow();
            Refresh();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Hiding stops both the auto-replay timer and the countdown so neither acts on a
            // closed panel.
            _delaClose.Stop();
            CancelInvoke("OnDelaRevive");
        }

        private void OnDelaClose()
        {
            // Reached only when the timer started in OnNewBest or OnLevelUpHide runs its full two
            // seconds.
            LevelManager.GetInstance().ReplayLevel();
        }
    }
}
