/*
 * Level-up popup driven by UI events. On "LevelUpEvent.Show" it stores the event's level data,
 * fills the labels and shows itself; its confirm button hides it and dispatches
 * "LevelUpEvent.Hide" with the same data. OnInited wires the button and subscribes, so the panel
 * must be initialised before a level-up is announced. OnShow loads the current account's portrait
 * each time the panel opens.
 */
using I2.Loc;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Module.Resource;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.Utils;
using UgcCore.EventCore;

public class LevelUpPanel : CommonPanel
{
    public Image RoleIconImage;
    public Text LevelText;
    public Image RewardItemIcon;
    public Text RewardItemNum;
    public Button ConfirmBtn;

    private LevelUpData _levelUpData;
    public override int GetLayerIndex()
    {
        return 4;
    }

    protected override void OnInited()
    {
        base.OnInited();
        ConfirmBtn.onClick.AddListener(OnConfirm);
        AddListener();
    }

    void OnConfirm()
    {
        Hide();
        // Passing _levelUpData back lets listeners of the hide event see which levels the popup
        // covered.
        _uiEventCenter.DispatchEvent(new LevelUpEvent("LevelUpEvent.Hide",_levelUpData));
    }

    protected override void OnShow()
    {
        var account = _gameManager.GetModule<Script.Module.Account.AccountModule>().CurrentAccount;
        // The portrait follows the account's current role icon, so it is looked up on every show
        // rather than once.
        PortraitData portraitData =
            DataConfigManager.GetInstance()
                .GetConfigData<PortraitConfigData>("portrait_data")
                .GetPortrait(account.roleData.icon);

        if (RoleIconImage)
        {
            RoleIconImage.sprite = ImageUtil.CreateSprite(GameConfigData.GetPortraitPath(portraitData.IconPath), RoleIconImage.rectTransform.rect);
        }

        base.OnShow();
    }
    protected override void OnHide()
    {
        base.OnHide();
    }

    private void AddListener()
    {
        _uiEventCenter.AddEventListener("LevelUpEvent.Show", OnLevelUpShow);
    }

    private void RemoveListener()
    {
        _uiEventCenter.RemoveListener("LevelUpEvent.Show", OnLevelUpShow);
    }

    private void OnLevelUpShow(CoreEvent obj)
    {
        // The payload is expected to be a LevelUpEvent carrying the old and new levels.
        var e = obj as LevelUpEvent;
        _levelUpData = e.Data;

        int oldLevel = _levelUpData.OldLevel;
        int newLevel = _levelUpData.NewLevel;

        PlayerLevelData oldLevelData =
            DataConfigManager.GetInstance()
                .GetConfigData<PlayerLevelConfigData>("player_level_data")
                .GetPlayerLevel(oldLevel);
        PlayerLevelData newLevelData =
            DataConfigManager.GetInstance()
                .GetConfigData<PlayerLevelConfigData>("player_level_data")
                .GetPlayerLevel(newLevel);
        // The reward shown is the rise in stamina cap: a MaxStamina of 100 at the old level and
        // 110 at the new one gives 10.
        int stamina = newLevelData.MaxStamina - oldLevelData.MaxStamina;

        if (RewardItemNum)
        {
            RewardItemNum.text = string.Format("精力上限+{0}", stamina);
        }

        if (LevelText)
        {
            LevelText.text = newLevel.ToString();
        }

        // RewardEvent is dispatched before Show, so its listeners run before the panel opens.
        _uiEventCenter.DispatchEvent(new RewardEvent());
        Show();
    }
}
