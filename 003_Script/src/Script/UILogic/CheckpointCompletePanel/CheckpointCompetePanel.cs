/*
 * Result panel for a passed checkpoint or level, driven by LevelManager events. A level start
 * registers UI listeners, a pass stores the LevelPassInfo and sets which buttons show, and a quit
 * clears praise state and removes the listeners. The panel appears when the process-complete event
 * arrives without a level-up, or otherwise once the checkpoint level-up panel hides. On show, Set
 * fills texts from the stored pass info, Refresh shows the coin, exp and power rows, and a
 * coroutine plays two win sounds. An earlier "praise" event supplies the remote level whose pass
 * count and vote are updated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Script.Config;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UI;
using Script.UILogic.Common;
using Script.UILogic.RemoteLevel;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UILogic.CheckpointCompletePanel
{
    public class CheckpointCompetePanel : CommonPanel
    {
        public Text attemptCountText;
        public Text editorText;
        public Text musicText;
        public Text composerText;

        private Vector3 _localPos;

        public Text goldCoinText;
        public Image[] rewardImages;

        public PageToggle praise;

        private Sprite rewardEnble;
        public Sprite rewardDisable;


        public Button restartBtn;
        public Button backBtn;

        public GameObject editorObj;

        private RemoteLevelListItemBase remoteLevelListItem;

        private bool isShowPraise;


        public GameObject ShareAndPrase;
        public Button ShareBtn;

        private int AddGold;
        private int AddExp;
        private int CurPower;
        public Text expText;
        public Text powerText;
        public Text coinText;

        private LevelPassInfo _passInfo;

        private Coroutine _displayShowCoroutine;

        public override bool OnKeyDown(string keyString)
        {
            return true;
        }

        private void Awake()
        {
            // The reward-on sprite is taken from the first slot as placed in the scene, so
            // rewardImages needs at least one entry before Awake.
            rewardEnble = rewardImages[0].sprite;
        }

        public void OnReturn()
        {
            LevelManager.GetInstance().QuitLevel();
            Hide();
        }

        protected override void OnEvent(UICoreEvent coreEvent)
        {
            base.OnEvent(coreEvent);
            CheckpointEvent re = coreEvent as CheckpointEvent;
            if (re == null)
            {
                return;
            }

            // Only the praise event is handled; it sets the remote level item and whether the
            // praise toggle is shown on the next Set.
            if (re.GetCurrentEventName() == "praise")
            {
                SetLevel(re.remoteLevelListItem);
                this.isShowPraise = re.isShow;
            }
        }

        public void SetGold (int num)
        {
            goldCoinText.text = num.ToString();
        }

        public void SetReward(int currentNum, int totalNum)
        {
            // Only three slots are filled: with currentNum 1 and totalNum 2, slot 0 gets the on
            // sprite, slot 1 the off sprite and slot 2 is hidden.
            for (int i = 0; i < 3; ++i)
            {
                if (i < currentNum)
                {
                    rewardImages[i].gameObject.SetActive(true);
                    rewardImages[i].sprite = rewardEnble;
                }
                else if (i < totalNum)
                {
                    rewardImages[i].gameObject.SetActive(true);
                    rewardImages[i].sprite = rewardDisable;
                }
                else
                {
                    rewardImages[i].gameObject.SetActive(false);
                }
            }
        }

        public void OnRestart()
        {
            // ResetPraise, called from OnHide and OnDisable, clears isShowPraise, so the flag is
            // saved before Hide and written back to keep the praise toggle for the replayed run.
            bool isShow = this.isShowPraise;
            LevelManager.GetInstance().ReplayLevel();
            Hide();
            this.isShowPraise = isShow;
        }

        public void Set()
        {
            // Reads _passInfo, which OnPassLevel stores, so a pass must have been reported before
            // the panel is shown.
            attemptCountText.text = _passInfo.AttemptCount.ToString();
            SetReward(_passInfo.GotSpecialRewardCount, _gameManager.GetModule<Module.GameReward.RewardModule>().GetTotalSpecialRewardCount());
            SetGold(_passInfo.GetTotalRewardCount);
            if (_passInfo.PlayLevelType == LevelLoader.LevelType.Remote)
            {
                editorObj.SetActive(true);
                editorText.text = _passInfo.Author;
            }
            else
            {
                editorObj.SetActive(false);
            }

            string audioName = LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData.Name;
            musicText.text = System.IO.Path.GetFileNameWithoutExtension(audioName);
            Config.ConfigData.MusicCopyright musicCopyright = DataConfigManager.GetInstance().GetMusicCopyrightConfigData().GetData(audioName);
            if (musicCopyright != null)
            {
                composerText.text = musicCopyright.Copyright;
            }
            else
            {
                composerText.text = "";
            }

            if (this.isShowPraise)
            {
                praise.gameObject.SetActive(true);
            }
            else
            {
                praise.gameObject.SetActive(false);
            }


            if (remoteLevelListItem)
            {

                // The pass count goes up only on the first completion; setting the schedule to 100
                // afterwards stops a later pass from counting again.
                if (remoteLevelListItem.GetRemoteLevelInfo().userSchedule != 100)
                {
                    remoteLevelListItem.GetRemoteLevelInfo().passNum++;
                }

                remoteLevelListItem.GetRemoteLevelInfo().userSchedule = 100;

                // The toggle mirrors the stored vote, on when voting is 1.
                praise.OnlyChangeState(remoteLevelListItem.GetRemoteLevelInfo().voting == 1);

                remoteLevelListItem.ForceUpdateView();
            }

        }

        protected override void OnInited()
        {
            base.OnInited();
            // Starts hidden, then subscribes once to level events and buttons for the panel's
            // lifetime.
            OnHide();
            LevelManager.GetInstance().LevelPlayEvent += OnLevelPlay;
            LevelManager.GetInstance().LevelPassEvent += OnPassLevel;
            LevelManager.GetInstance().LevelPlayQuitEvent += OnLevelQuit;
            praise.onValueChanged.AddListener(OnPraise);
            restartBtn.onClick.AddListener(OnRestart);
            backBtn.onClick.AddListener(OnReturn);
            ShareBtn.onClick.AddListener(OnShare);
        }

        private void OnLevelPlay()
        {
            // These two listeners exist only during a level run and are removed again in
            // OnLevelQuit.
            _uiEventCenter.AddEventListener("LevelUpEvent.Hide", OnLevelUpHide);
            _uiEventCenter.AddEventListener("ProcessCompleteEvent.EventName", OnProcessComplete);
        }

        private void OnPassLevel(LevelPassInfo obj)
        {
            // When the pass is not meant for this panel, the earlier pass info stays in place.
            if (!obj.ProcessCompletePanel)
            {
                return;
            }

            // Adventure levels get neither the share and praise group nor the restart button.
            ShareAndPrase.SetActive(obj.PlayLevelType != LevelLoader.LevelType.Adventure);
            restartBtn.gameObject.SetActive(obj.PlayLevelType != LevelLoader.LevelType.Adventure);
            _passInfo = obj;
        }

        private void OnLevelQuit()
        {
            ResetPraise();
            _uiEventCenter.RemoveListener("LevelUpEvent.Hide", OnLevelUpHide);
            _uiEventCenter.RemoveListener("ProcessCompleteEvent.EventName", OnProcessComplete);
        }

        private void OnLevelUpHide(UgcCore.EventCore.CoreEvent obj)
        {
            // After a level-up, the panel waits for the checkpoint level-up panel to hide before
            // appearing.
            if ((obj as LevelUpEvent).Data.Type == LevelUpType.Checkpoint)
            {
                Show();
            }
        }

        private void OnProcessComplete(UgcCore.EventCore.CoreEvent obj)
        {
            ProcessCompleteEvent processCompleteEvent = obj as ProcessCompleteEvent;
            bool isLevelUp = processCompleteEvent.IsLevelUp;
            // Adventure callback data gives the coin, exp and power values; any other payload
            // zeroes them, which hides all three rows in Refresh.
            if (processCompleteEvent.Data is Net.AdventureLevelCallbackMessage)
            {
                Net.AdventureLevelCallbackMessage msg = processCompleteEvent.Data as Net.AdventureLevelCallbackMessage;
                AddGold = msg.coin;
                AddExp = msg.addExp;
                CurPower = msg.hp;
                Refresh();
            }
            else
            {
                AddGold = 0;
                AddExp = 0;
                CurPower = 0;
                Refresh();
            }

            // On a level-up the panel is not shown here; OnLevelUpHide shows it later.
            if (isLevelUp == false)
            {
                Show();
            }
        }

        private void Refresh()
        {
            // Each row is hidden when its value is zero or less; AddGold 30 shows +30, and power
            // takes a minus sign, so CurPower 5 shows -5.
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
        }

        private void OnShare()
        {
            _uiEventCenter.DispatchEvent(new ShareEvent("ShareEvent.ShowEvent",
                new ShareEventData()
                {
                    Type = (int)ShareType.OnCheckpointComplte,
                }));
        }

        private void OnPraise(bool isOn)
        {
            // The isOn value is not used; the request is keyed by the remote level id and answers
            // through the PraiseInfo overload of OnPraise or through OnPraiseFail.
            if (remoteLevelListItem)
            {
                Praise.GetInstance().OnPraise(remoteLevelListItem.GetRemoteLevelInfo().id.ToString(), OnPraise,
                    OnPraiseFail);
            }
        }

        protected void SetLevel(RemoteLevelListItemBase _remoteLevelListItem)
        {
            this.remoteLevelListItem = _remoteLevelListItem;
        }

        private void OnPraiseFail(int code, string error)
        {
            // On failure the toggle returns to the stored vote.
            praise.OnlyChangeState(remoteLevelListItem.GetRemoteLevelInfo().voting == 1);
        }

        private void OnPraise(PraiseInfo praiseInfo)
        {
            if (remoteLevelListItem)
            {
                // The item's up count and vote take the server values before its view is redrawn.
                remoteLevelListItem.GetRemoteLevelInfo().up = praiseInfo.up;
                remoteLevelListItem.GetRemoteLevelInfo().voting = praiseInfo.voting;
                remoteLevelListItem.ForceUpdateView();
            }

            this.praise.OnlyChangeState(praiseInfo.voting == 1);
        }

        protected override void OnHide()
        {
            base.OnHide();
            ResetPraise();
        }


        protected override void OnShow()
        {
            base.OnShow();
            // Texts come from the stored pass info; the coroutine handle is kept so Hide can stop
            // it.
            Set();
            _displayShowCoroutine = StartCoroutine(DisplayShow());
            UIEventDispatcher.GetInstance().GetMainUI<RewardCount>().Hide();
            Refresh();
        }

        private void OnDisable()
        {
            ResetPraise();
        }

        private void ResetPraise()
        {
            // Clears the remote item and flag so a later result does not reuse the previous
            // level's praise state.
            remoteLevelListItem = null;
            isShowPraise = false;
        }

        public override void Hide()
        {
            base.Hide();
            // Stopping the coroutine keeps WIN2 from playing if the panel is hidden within the
            // half-second gap.
            if (_displayShowCoroutine != null)
            {
                StopCoroutine(_displayShowCoroutine);
                _displayShowCoroutine = null;
            }
        }

        private IEnumerator<WaitForSeconds> DisplayShow()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.WIN1);
            // WIN2 follows WIN1 after half a second of scaled game time.
            yield return new WaitForSeconds(0.5f);
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.WIN2);
        }
    }
}
