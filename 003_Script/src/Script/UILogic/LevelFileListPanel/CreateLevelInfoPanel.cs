/*
 * A popup that collects a level name and mode, either for a new level or to rename an existing
 * one, and passes the result to LevelManager. OnEvent routes "create_level" and "rename_level"
 * events to CreateNewLevel or RenameShow. Each of these fills the input field, shows the panel and
 * sets bRename, which OnConfirm later reads to choose between CreateLevel and RenameLevel. The
 * mode sent on confirm is whatever the event, RenameShow or the last checked toggle left in
 * _levelMode. CheckExistName blocks duplicate names through the local level handler and raises the
 * alert itself.
 */
using I2.Loc;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using Util.UI;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UILogic.LevelFileListPanel {
    public class CreateLevelInfoPanel : global::Script.UILogic.Common.CommonPanel {
        /// <summary>
        /// 输入框
        /// </summary>
        public InputField inputField;

        /// <summary>
        /// 确认按钮
        /// </summary>
        public Button confirmBtn;

        /// <summary>
        /// 取消按钮
        /// </summary>
        public Button cancelBtn;
        /// <summary>
        /// 关闭按钮
        /// </summary>
        public Button closeBtn;
        /// <summary>
        /// 是否重命名
        /// </summary>
        private bool bRename = false;

        private int currentcount = 0;
        private LevelMode oldMode;
        public Toggle ParkourToggle;
        public Toggle FreeToggle;
        public Toggle PlaneToggle;
        /// <summary>
        /// Read once in OnInited to build the input validator, so changing it later does not affect
        /// the field.
        /// </summary>
        private int limit = 16;
        /// <summary>
        /// Name the level had when RenameShow opened the panel; CheckExistName lets a rename keep
        /// this exact name.
        /// </summary>
        private string oldName = "";
        private LevelMode _levelMode;
        public Button areaClose;

        protected override void OnInited() {
            base.OnInited();
            confirmBtn.onClick.AddListener(OnConfirm);
            cancelBtn.onClick.AddListener(Cancel);
            areaClose.onClick.AddListener(Hide);

            // Replaces the field's validator with InputLimitTool's, built for this field and the
            // limit above.
            inputField.onValidateInput = new InputLimitTool(inputField,limit).OnValidateInput;
            closeBtn.onClick.AddListener(() => {
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
                this.Hide();
            });
            
            // The three mode toggles start hidden and nothing in this class shows them again,
            // though RenameShow still sets their isOn state.
            ParkourToggle.gameObject.SetActive(false);
            FreeToggle.gameObject.SetActive(false);
            PlaneToggle.gameObject.SetActive(false);
            ParkourToggle.onValueChanged.AddListener(OnParkourMode);
            FreeToggle.onValueChanged.AddListener(OnFreeMode);
            PlaneToggle.onValueChanged.AddListener(OnPlaneMode);
        }

        /// <summary>
        /// Only a switch to on writes the mode, so turning a toggle off never clears _levelMode.
        /// This one maps to LevelMode.Shooter.
        /// </summary>
        private void OnPlaneMode(bool arg0) {
            if (arg0) {
                _levelMode = LevelMode.Shooter;
            }
        }

        private void OnFreeMode(bool arg0) {
            if (arg0) {
                _levelMode = LevelMode.Free;
            }

        }

        private void OnParkourMode(bool arg0) {
            if (arg0) {
                _levelMode = LevelMode.Parkour;
            }

        }

        protected override void OnEvent(global::UgcCore.EventCore.UICoreEvent coreEvent) {
            base.OnEvent(coreEvent);
            CreateLevelInfoPanelEvent createLevelInfoPanelEvent = coreEvent as CreateLevelInfoPanelEvent;
            if (createLevelInfoPanelEvent == null) {
                return;
            }
            switch (createLevelInfoPanelEvent.GetCurrentEventName()) {
                case "create_level":
                    // Take the mode from the event first, because CreateNewLevel fills in the name
                    // but never touches _levelMode.
                    _levelMode = createLevelInfoPanelEvent.levelInfo.Mode;
                    CreateNewLevel();
                    // Keeps the popup drawn above its sibling panels.
                    this.transform.SetAsLastSibling();
                    break;
                case "rename_level":
                    RenameShow(createLevelInfoPanelEvent.levelInfo);
                    this.transform.SetAsLastSibling();
                    break;
            }
        }

        private void OnCreateNewLevel(CoreEvent obj) {
            CreateNewLevel();
        }

        protected override void OnShow() {
            base.OnShow();
            this.transform.SetAsLastSibling();

        }

        private LevelInfo _levelInfo;

        /// <summary>
        /// 弹出框（新建关卡）
        /// </summary>
        public void CreateNewLevel() {
            // Builds the default name from the translated "level_create_level" text, a space and a
            // three-digit counter from 000. If names ending 000 and 001 already exist, the loop
            // stops at 002.
            var levelNameList = LevelManager.GetInstance().GetLevelFileList();
            int count = 0;
            var map_name = string.Concat(LocalizationManager.GetTranslation("level_create_level"), " ",
                count.ToString("000"));
            while (levelNameList.Contains(map_name)) {
                count = count + 1;
                map_name = string.Concat(LocalizationManager.GetTranslation("level_create_level"), " ",
                count.ToString("000"));
            }
            inputField.text = map_name;

            Show();
            // Clearing the flag makes OnConfirm create rather than rename, and stops
            // CheckExistName from accepting oldName.
            bRename = false;

        }

        /// <summary>
        /// 弹出框（重命名）
        /// </summary>
        public void RenameShow(LevelInfo levelInfo) {
            // A null level leaves the panel hidden and the earlier rename state as it was.
            if (levelInfo == null) {
                return;
            }

            _levelInfo = levelInfo;
            inputField.text = levelInfo.Name;
            oldName = levelInfo.Name;
            oldMode = levelInfo.Mode;
            Show();
            bRename = true;
            // Start from the level's current mode so confirming without touching a toggle keeps
            // that mode.
            _levelMode = oldMode;
            // A mode outside these three leaves every toggle as it was.
            switch (oldMode) {
                case LevelMode.Free:
                    FreeToggle.isOn = true;
                    break;
                case LevelMode.Parkour:
                    ParkourToggle.isOn = true;
                    break;
                case LevelMode.Shooter:
                    PlaneToggle.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        private void OnConfirm() {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // The emptiness check runs on the untrimmed text, and the trim happens afterwards.
            if (string.IsNullOrEmpty(inputField.text)) {
                Alert.ShowWithKey("level_create_name_null");
                return;
            }

            var newname = inputField.text.Trim();
            if (bRename) {
                // CheckExistName returns true for a taken name, so the panel stays open behind its
                // alert.
                if (!CheckExistName(newname)) {
                    LevelManager.GetInstance().RenameLevel(_levelInfo.Id,newname,_levelMode);
                    Hide();
                }
            }
            else {
                if (!CheckExistName(newname)) {
                    LevelManager.GetInstance().CreateLevel(newname,_levelMode);
                    Hide();
                }
                // In create mode the mode-selection panel is hidden whether or not the level was
                // created.
                SelectLevelModePanel modePanel = UIEventDispatcher.GetInstance().GetPanel<SelectLevelModePanel>();
                modePanel.Hide();
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void Cancel() {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CANCEL);
            OnCancel(null);
        }
        private void OnCancel(GameObject @object) {
            Hide();
        }

        /// <summary>
        /// 检查文件名是否重复
        /// </summary>
        /// <returns></returns>
        private bool CheckExistName(string newName) {
            // Duplicates are looked up only among local level files.
            bool result = LevelManager.GetInstance()
                .GetHandler<LocalLevelHandler>(LevelLoader.LevelType.Local).HasLevelFileName(newName);
            // A renamed level may keep its own name (oldName, set by RenameShow); a new level may not.
            if (!result || bRename && oldName == newName) {
                return false;
            }
            // A true result means the name is taken, and callers stop there.
            Alert.ShowWithKey("level_create_name_exist", AlertShowType.OK_Cancel);
            return true;
        }
    }
}
