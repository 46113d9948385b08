/*
 * Fills a detail popup for one remote level from the level info it takes from a list item, and
 * handles the buttons on that popup. Show copies the info from the given list item, resets the
 * difficulty grid and the music button state, and passes the info to SetData. UpdateView writes
 * the info into the author, music, ID, star, progress, coin, duration and description widgets,
 * rebuilds the difficulty items, and then pushes the info back into the list item. Praise and the
 * make-same-music toggle only work once the player's progress on the level is above zero. Hide
 * stops the music-name marquee and raises onHide only while the tag panel is not active.
 */
using DG.Tweening;
using Script.Config.ConfigData;
using Script.Manager;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Module.Currency;
using Script.Module.Resource;
using Script.UILogic.Account;
using Script.UILogic.Component;
using System;
using System.Collections.Generic;
using System.IO;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using Util;
using UgcCore.Enums;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UILogic.RemoteLevel {
    /// <summary>
    /// Overrides the base list item's Init, UpdateView, SetCustomTags and OnTagClick so the popup
    /// reuses the base tag layout and data flow.
    /// </summary>
    public class LevelItemInfo : RemoteLevelListItemBase {


        // 用于交互（悬浮窗 更新）
        public Action onShow = null;
        /// <summary>
        /// Raised by Hide, but only when the tag panel is not active.
        /// </summary>
        public Action onHide = null;
        /// <summary>
        /// Raised with false by the free play button.
        /// </summary>
        public Action<bool> onPlay = null;

        public Button CloseBtn = null;
        public Image[] StarImages = null;
        public Image AuthorIcon = null; // 作者的头像
        public Text AuthorText = null; // 作者名称
        public Button AuthorBtn = null;
        public Button PraiseBtn = null;
        public Text MusicText = null;
        public Button ShowMusicMakeBtn = null;
        public Button MusicMakeBtn = null;
        public LevelDifficultyItem DifficultyItem = null;
        public Transform DifficultyGrid = null;
        public Text IdText = null; // 关卡的数字ID
        public Slider ProcessSlider = null; // 通关的进度条
        public Text ProcessText = null; // 通关的进度条百分比换算
        public Text GameNumText = null; // 尝试次数
        public Text PassNumText = null; // 通关次数（谁通关了）
        public Text TimeText = null; // 关卡总共时长
        public GameObject ExpGo = null;
        public Text ExpText = null;
        public GameObject CoinGo = null;
        public Text CoinText = null; // 糖果
        public Text DescText = null; // 描述
        public Button PlayBtn1 = null; // 免费的开始游戏
        public Button PlayBtn2 = null; // 扣体力的开始游戏
        public Text PlayPowerText = null; // 需要的体力
        public LevelItemTag ItemTag = null;
        private int m_PlayPower = 0; // 体力消耗
        /// <summary>
        /// Cached difficulty items keyed by difficulty 1 to 7, cloned from DifficultyItem on first
        /// use and reused on later refreshes.
        /// </summary>
        private Dictionary<int, LevelDifficultyItem> m_LevelDifficultyItemDict = new Dictionary<int, LevelDifficultyItem>();


        /// <summary>
        /// Toggled by OnShowMusicMake and reset to false by every Show, so the make-same button
        /// starts hidden each time the popup opens.
        /// </summary>
        private bool IsShowMusicBtn = false;
        /// <summary>
        /// Set in UpdateView when the user's progress is above zero, not by praising; it gates both
        /// praise and the make-same toggle.
        /// </summary>
        private bool IsClickPraise = false; // 是否已经点赞过
        /// <summary>
        /// The list row whose info is shown; UpdateView writes the info back into it so the row
        /// matches any praise counts updated here.
        /// </summary>
        private RemoteLevelListItemBase m_LevelItem = null;

        /// <summary>
        /// Registers the button listeners once, at initialisation.
        /// </summary>
        protected override void Init() {
            base.Init();
            AddListener();
        }

        protected override void UpdateView() {
            base.UpdateView();
            SetStars();

            if (AuthorText) {
                AuthorText.text = _info.creator;
            }

            if (AuthorIcon != null) {
                DataConfigManager dataConfigManager = DataConfigManager.GetInstance();
                PortraitConfigData ConfigData = dataConfigManager.GetConfigData<PortraitConfigData>("portrait_data");
                // Looks up the portrait config row by the creator's icon id and builds a sprite
                // sized to the icon image's rect.
                PortraitData data = ConfigData.GetPortrait(_info.icon);
                AuthorIcon.sprite = Script.Module.Resource.ResourceModule.CreateUISprite(GameConfigData.GetPortraitPath(data.IconPath), AuthorIcon.rectTransform.rect);
            }

            if (MusicText) {
                MusicText.text = _info.musicName;
            }
            // Restarts the marquee on every refresh so the width of the new name decides whether
            // it scrolls.
            StartMoveMusicName();

            if (IdText) {
                IdText.text = string.Format("ID:{0}", _info.id);
            }

            SetMusicMakeActive(IsShowMusicBtn);
            // Adds one extra tag with a localized label at width 99.
            AddLevelTagItem(LevelTagType.None, I2.Loc.LocalizationManager.GetTranslation("common_custom_plus"), 99);
            SetDifficultys();

            // userSchedule is a percentage; for example 45 becomes 0.45, and zero or negative
            // values become 0.
            float percent = _info.userSchedule > 0 ? _info.userSchedule * 0.01f : 0;
            // Any progress above zero unlocks praise and the make-same toggle.
            IsClickPraise = percent > 0;

            if (ProcessSlider) {
                ProcessSlider.value = percent;
            }

            if (ProcessText) {
                ProcessText.text = string.Format("{0}%", _info.userSchedule <= 0 ? 0 : _info.userSchedule);
            }

            if (GameNumText) {
                GameNumText.text = _info.gameNum.ToString();
            }

            if (PassNumText) {
                PassNumText.text = string.Format(I2.Loc.LocalizationManager.GetTranslation("online_complete") + "{0}", _info.passNum);
            }

            if (CoinGo) {
                // Interest value 1 shows the coin reward; the estimate below is computed only in
                // that case.
                CoinGo.SetActive(_info.interest == 1);
            }

            if (_info.interest == 1) {
                DataConfigManager dataConfigManager = DataConfigManager.GetInstance();
                OutstandingCustomLevelConfigData gameDifficultyConfigData = dataConfigManager.GetConfigData<OutstandingCustomLevelConfigData>("outstanding_custom_level_data");
                // The reward config row is keyed by the level's difficulty plus one.
                OutstandingCustomLevelData difficultyLevelData = gameDifficultyConfigData.GetOutstandingCustomLevelData(_info.difficulty + 1);
                GlobalVarConfigData globalVarData = dataConfigManager.GetConfigData<GlobalVarConfigData>("global_var_data");
                GlobalVarData globalData = globalVarData.GetGlobalVarData(1);

                // The reward scales with the unfinished part of the level; for example percent
                // 0.4, continueTime 600, rate 10 and GoldRate 2 gives 0.6 × 600 / 10 × 2 = 72, and
                // the display rounds any fraction up.
                float progress = (1 - percent) * _info.continueTime / globalData.DailyDisExTimeRate * difficultyLevelData.GoldRate;
                if (CoinText) {
                    CoinText.text = string.Format("{0}", (int)Math.Ceiling(progress));
                }
            }

            if (TimeText) {
                TimeText.text = GetLevelLength(_info.continueTime);
            }

            if (DescText) {
                DescText.text = _info.description;
            }

            // Writes the info back into the source list item so the row shows the same data.
            m_LevelItem.SetData(_info);
        }

        protected override void SetCustomTags() {
            // Widens the minimum tag width to 155 for this popup.
            m_CustomMinWidth = 155;
            // Every hot tag text derived from the sort labels is added as a tag at width 99.
            string[] hotTexts = UtilString.GetHotTagTexts(_info.sortLabels);
            int hotLength = hotTexts.Length;
            for (int i = 0; i < hotLength; i++) {
                AddLevelTagItem(LevelTagType.Three, hotTexts[i], 99f);
            }
        }

        protected override void OnTagClick(LevelTagType type, string text) {
            // Shows the tag panel before hiding this popup, so that if the panel is active by
            // then, Hide does not raise onHide.
            ItemTag.Show(this);
            Hide();
        }
        private void SetStars() {
            if (StarImages != null) {
                LevelExtraInfo levelExtraInfo = _info.GetCommonData();
                RemoteLevelUserData remoteLevelUserInfo = _info.GetUserLevelData();
                // Without common data the star row is hidden through SetReward(0, 0); the user
                // data is only read when common data exists.
                if (levelExtraInfo == null) {
                    SetReward(0, 0);
                } else {
                    SetReward(remoteLevelUserInfo.GotSpecialRewardCount, levelExtraInfo.SpecialRewardCount);
                }
            }
        }

        // 星星显示
        void SetReward(int currentNum, int totalNum) {
            // A total of zero hides the parent of the star images, which holds the whole row, and
            // leaves the individual stars untouched.
            if (totalNum == 0) {
                StarImages[0].transform.parent.gameObject.SetActive(false);
                return;
            } else {
                StarImages[0].transform.parent.gameObject.SetActive(true);
            }
            // Three slots are filled; for example currentNum 1 and totalNum 2 gives an enabled
            // icon, a disabled icon and a hidden slot. StarImages needs at least three entries.
            for (int i = 0; i < 3; i++) {
                if (i < currentNum) {
                    StarImages[i].gameObject.SetActive(true);
                    StarImages[i].sprite = ResourceModule.GetRewardIcon(RewardType.RewardEnable);
                } else if (i < totalNum) {
                    StarImages[i].gameObject.SetActive(true);
                    StarImages[i].sprite = ResourceModule.GetRewardIcon(RewardType.RewardDisable);
                } else {
                    StarImages[i].gameObject.SetActive(false);
                }
            }
        }

        public void SetAuthorActive(bool active) {
            // Toggles both the button and the EventTrigger on the same object, so the author
            // button must carry an EventTrigger component.
            AuthorBtn.enabled = active;
            AuthorBtn.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = active;
        }

        private void StartMoveMusicName() {
            // Kills any running tween first so repeated refreshes do not stack animations, and
            // puts the text back at its start position.
            MusicText.rectTransform.DOKill();
            MusicText.rectTransform.anchoredPosition = Vector3.zero;
            // Only names wider than 170 scroll; shorter ones stay still at the origin.
            if (MusicText.preferredWidth > 170) {
                float length = MusicText.preferredWidth + 2;

                // Moves at 200 units per second; for example a preferred width of 230 gives a
                // length of 232 and a first pass from 0 to -232 in 1.16 s.
                MusicText.rectTransform.DOAnchorPosX(-length, length / 200f, false)
                    .SetEase(Ease.Linear)
                    .OnComplete(() => {
                        // After the first pass the text restarts at x 172 and loops forever from
                        // there to -length; with length 232 each loop takes 2.02 s.
                        MusicText.rectTransform.anchoredPosition = new Vector2(172, 0);
                        MusicText.rectTransform.DOAnchorPosX(-length, (length + 172) / 200f, false)
                            .SetEase(Ease.Linear)
                            .SetLoops(-1);
                    });
            }
        }

        private void StopMoveMusicName() {
            // Kills the marquee and resets the position so a later Show starts the name from the
            // origin.
            MusicText.rectTransform.DOKill();
            MusicText.rectTransform.anchoredPosition = Vector3.zero;
        }

        private void SetMusicMakeActive(bool active) {
            MusicMakeBtn.gameObject.SetActive(IsShowMusicBtn);
        }

        private void SetDifficultys() {
            // Hides the template and every cached item before showing the seven difficulty items
            // again in order.
            DifficultyItem.Hide();
            foreach (KeyValuePair<int, LevelDifficultyItem> pair in m_LevelDifficultyItemDict) {
                pair.Value.Hide();
            }
            for (int i = 1; i < 8; i++) {
                LevelDifficultyItem levelDifficultyItem = null;
                m_LevelDifficultyItemDict.TryGetValue(i, out levelDifficultyItem);
                if (levelDifficultyItem == null) {
                    // Clones the template under the grid on first use and caches it, so each
                    // difficulty gets exactly one instance.
                    levelDifficultyItem = GameObject.Instantiate(DifficultyItem);
                    levelDifficultyItem.transform.SetParent(DifficultyGrid, false);
                    m_LevelDifficultyItemDict.Add(i, levelDifficultyItem);
                }
                levelDifficultyItem.SetDifficulty(i);
                levelDifficultyItem.Show();
            }
        }

        private string GetLevelLength(int length) {
            // Integer division by 10; for example 650 gives 65, which is long; 900 or more is very
            // long; 300 or less is short; 310 to 599 is middle.
            length = length / 10;
            if (length >= 90) {
                return I2.Loc.LocalizationManager.GetTranslation("online_level_lenght_very_long");
            } else if (length >= 60) {
                return I2.Loc.LocalizationManager.GetTranslation("online_level_lenght_long");
            } else if (length <= 30) {
                return I2.Loc.LocalizationManager.GetTranslation("online_level_lenght_short");
            } else {
                return I2.Loc.LocalizationManager.GetTranslation("online_level_lenght_middle");
            }
        }

        private void AddListener() {
            CloseBtn.onClick.AddListener(OnClose);
            AuthorBtn.onClick.AddListener(OnAuthor);
            PraiseBtn.onClick.AddListener(OnPraise);
            MusicMakeBtn.onClick.AddListener(OnMusicMake); // 做同款
            ShowMusicMakeBtn.onClick.AddListener(OnShowMusicMake);
            PlayBtn1.onClick.AddListener(OnPlayFree);
        }

        private void RemoveListener() {
            CloseBtn.onClick.RemoveListener(OnClose);
            AuthorBtn.onClick.RemoveListener(OnAuthor);
            PraiseBtn.onClick.RemoveListener(OnPraise);
            MusicMakeBtn.onClick.RemoveListener(OnMusicMake);
            ShowMusicMakeBtn.onClick.RemoveListener(OnShowMusicMake);
            PlayBtn1.onClick.RemoveListener(OnPlayFree);
        }

        private void OnClose() {
            Hide();
        }

        private void OnAuthor() {
            UIEventDispatcher.GetInstance().GetPanel<OtherPlayerPanel>().Show(_info.accId);
        }

        private void OnPraise() {
            // Praising requires progress above zero; otherwise an alert is shown and no request is
            // sent.
            if (!IsClickPraise) {
                Alert.ShowWithKey("common_level_pass_on_praise", AlertShowType.Return, null, null, AlertStyle.Default); // 要通关了才能点赞
                return;
            }
            // On success the PraiseInfo overload below receives the result, and failures go to
            // OnPraiseFail.
            Praise.GetInstance().OnPraise(_info.id.ToString(), OnPraise, OnPraiseFail);
        }

        private void OnPraise(PraiseInfo praiseInfo) {
            // Copies the new praise counts into the info and refreshes through SetData, which also
            // updates the list row.
            _info.up = praiseInfo.up;
            _info.voting = praiseInfo.voting;
            SetData(_info);
        }

        private void OnPraiseFail(int code, string error) {
            Debug.LogError("OnPraiseFail error:" + error);
        }

        private void OnMusicMake() {
            // 是否做同款确认
            Alert.ShowWithKey("common_new_level_use_same_music", AlertShowType.OK_Cancel, null, OnCreateLevelConfirm, AlertStyle.Default);
        }

        private void OnCreateLevelConfirm(AlertCloseType obj) {
            // Only the OK choice acts; cancel does nothing.
            if (obj == AlertCloseType.OK) {
                LevelInfo levelInfo = LevelManager.GetInstance().GetLevelHandlerByType(LevelLoader.LevelType.Remote).GetLevelInfo(_info.id.ToString());
                // A null result means there is no local copy of this remote level, so the player
                // is told to play it first.
                if (levelInfo != null) {
                    AudioSavedInfo audioSavedInfo = levelInfo.AudioSavedInfoData;
                    // Custom and remote audio are copied from the temp folder into the audio
                    // package root when they are not already there, so the new level can find its
                    // audio.
                    if (audioSavedInfo.AudioFileType == AudioFileInfoType.Custom || audioSavedInfo.AudioFileType == AudioFileInfoType.Remote) {
                        if (!File.Exists(GameConfigData.GetAudioPackgeRootPath(audioSavedInfo.GetMd5FullName()))) {
                            byte[] bytes = File.ReadAllBytes(GameConfigData.GetTempFolderPath(string.Format("audio/{0}", audioSavedInfo.GetMd5FullName())));
                            AudioManager.GetInstance().SaveAudio(audioSavedInfo, bytes);
                        }
                    }

                    var levelNames = LevelManager.GetInstance().GetLevelFileList();
                    var count = 0;
                    // Picks the first free name, made of the localized prefix and a three-digit
                    // counter; for example if 000 and 001 exist, 002 is used.
                    var newName = I2.Loc.LocalizationManager.GetTranslation("level_create_level") + " " + count.ToString("000");
                    while (levelNames.Contains(newName)) {
                        count++;
                        newName = I2.Loc.LocalizationManager.GetTranslation("level_create_level") + " " + count.ToString("000");
                    }

                    // The new level reuses the remote level's audio and mode, and the popup closes
                    // afterwards.
                    LevelManager.GetInstance().CreateLevel(newName, audioSavedInfo, levelInfo.Mode);

                    Hide();
                } else {
                    Alert.ShowWithKey("common_make_with_same_music", AlertShowType.Return, null, null, AlertStyle.Default); // 请先游戏后再尝试做同款
                }
            }
        }

        private void OnShowMusicMake() {
            // Toggles the make-same button, but only after some progress on the level; otherwise
            // the same play-first alert is shown.
            if (IsClickPraise) {
                IsShowMusicBtn = !IsShowMusicBtn;
                MusicMakeBtn.gameObject.SetActive(IsShowMusicBtn);
            } else {
                Alert.ShowWithKey("common_make_with_same_music", AlertShowType.Return, null, null, AlertStyle.Default); // 请先游戏后再尝试做同款
            }
        }

        private void OnPlayFree() {
            // Plays the click sound, then raises onPlay with false for the free play path.
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            onPlay?.Invoke(false);
        }

        public void OnDifficultyPointerEnter() {
        }

        public void OnDifficultyPointerExit() {
        }

        public void OnDifficultyPointerUp() {
            // The difficulty grid is visible only while the pointer is held down on the difficulty
            // area.
            DifficultyGrid.gameObject.SetActive(false);
        }

        public void OnDifficultyPointerDown() {
            DifficultyGrid.gameObject.SetActive(true);
        }

        public void Show(RemoteLevelListItemBase levelItem) {
            // Takes the info from the list item and resets the grid and the music button before
            // SetData redraws the popup.
            m_LevelItem = levelItem;
            _info = m_LevelItem.GetRemoteLevelInfo();
            DifficultyGrid.gameObject.SetActive(false);
            IsShowMusicBtn = false;
            SetData(_info);
        }

        public void Hide() {
            // Deactivates the popup, stops the marquee, and raises onHide only when the tag panel
            // is not active.
            this.gameObject.SetActive(false);
            StopMoveMusicName();
            if (ItemTag.gameObject.activeSelf == false) {
                onHide?.Invoke();
            }
        }
    }
}
