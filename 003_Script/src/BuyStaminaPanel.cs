/*
 * A popup, layered through CommonPanel, that opens when its UI event center raises a
 * "BuyStaminaPanel" event, the same event name AdventureItem dispatches after an OK alert. It
 * shows the stamina a refill grants, read from global variable entry 1. Closing hides it, and
 * confirming hides it and raises a share-show event of type 1.
 */
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Module.Currency;
using Script.UILogic.Common;
using Script.UILogic.Component;
using Script.Config.ConfigData;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using Script.Events;
using EventDispatcher = UgcCore.EventCore.EventDispatcher;

public class BuyStaminaPanel : CommonPanel
{
    public Button CloseBtn;
    public Image ItemIcon;
    public Text ItemNum;
    public Button ConfirmBtn;

    public override int GetLayerIndex()
    {
        return 4;
    }

    protected override void OnInited()
    {
        base.OnInited();
        CloseBtn.onClick.AddListener(OnClose);
        ConfirmBtn.onClick.AddListener(OnConfirm);
        // The listener is registered in OnInited, so the panel responds to the event only after it
        // has been initialized.
        _uiEventCenter.AddEventListener("BuyStaminaPanel", OnBuy);

        GlobalVarConfigData configData =
            DataConfigManager.GetInstance().GetConfigData<GlobalVarConfigData>("global_var_data");
        GlobalVarData var = configData.GetGlobalVarData(1);
        // Skipped when no Text is assigned; with RefillGetStamina 30 the label reads "x30".
        if (ItemNum)
        {
            ItemNum.text = string.Format("x{0}", var.RefillGetStamina);
        }
    }

    void OnBuy(CoreEvent obj)
    {
        Show();
    }

    private void OnClose()
    {
        Hide();
    }

    private void OnConfirm()
    {
        Hide();
        AccountInfo account = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;
        PlayerLevelConfigData play =
            DataConfigManager.GetInstance().GetConfigData<PlayerLevelConfigData>("player_level_data");
        PlayerLevelData level = play.GetPlayerLevel(account.roleData.level);
        GlobalVarConfigData configData =
            DataConfigManager.GetInstance().GetConfigData<GlobalVarConfigData>("global_var_data");
        GlobalVarData var = configData.GetGlobalVarData(1);
        // Confirming grants nothing in this method; it passes control to the share flow by
        // dispatching "ShareEvent.ShowEvent" with Type 1 on the panel's event center.
        _uiEventCenter.DispatchEvent(new ShareEvent("ShareEvent.ShowEvent",new ShareEventData()
        {
            Type= 1
        })
        );
    }

    void OnBuyConfirm(AlertCloseType obj)
    {
        if (obj == AlertCloseType.OK)
        {
            _uiEventCenter.DispatchEvent(new ShareEvent("ShareEvent.ShowEvent",new ShareEventData()
                {
                    Type= 1
                })
            );
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    void OnReplay()
    {
        Hide();
    }

    void OnQuit()
    {
        Hide();
    }
}
