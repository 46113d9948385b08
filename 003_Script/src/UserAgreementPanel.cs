/*
 * Consent panel whose agree and refuse buttons store the user's choice as IsMusicUploadAgree in
 * the "used_one_time_data" user record. Showing it loads agreement text matching the current
 * language. agreeAction is cleared on every hide, so a callback applies only to the showing it was
 * set for.
 */
using System;
using I2.Loc;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;

public class UserAgreementPanel : CommonPanel
{
    public Button agreeBtn;
    public Button refuseBtn;
    public Text text;

    public Action agreeAction;

    protected override void OnInited()
    {
        base.OnInited();
        agreeBtn.onClick.AddListener(OnAgree);
        refuseBtn.onClick.AddListener(OnRefuse);
    }

    public bool GetIsAgree()
    {
        // Reads the saved flag that OnAgree and OnRefuse write.
        UsedOneTimeData data = LocalStorageManager.GetInstance().GetUserData<UsedOneTimeData>("used_one_time_data");
        return data.IsMusicUploadAgree;
    }

    void OnRefuse()
    {
        Hide();
        // Refusing writes false even if the user agreed earlier, so consent can be withdrawn.
        UsedOneTimeData data = LocalStorageManager.GetInstance().GetUserData<UsedOneTimeData>("used_one_time_data");
        data.IsMusicUploadAgree = false;
        LocalStorageManager.GetInstance().SaveUserData("used_one_time_data", data);
    }

    void OnAgree()
    {
        // The callback runs before the consent is saved, and before Hide, whose OnHide clears it.
        agreeAction?.Invoke();
        Hide();
        UsedOneTimeData data = LocalStorageManager.GetInstance().GetUserData<UsedOneTimeData>("used_one_time_data");
        data.IsMusicUploadAgree = true;
        LocalStorageManager.GetInstance().SaveUserData("used_one_time_data", data);
    }

    protected override void OnShow()
    {
        base.OnShow();
        // The text is reloaded on every show, so a language change takes effect the next time the
        // panel opens.
        text.text = (Resources.Load(GetPath()) as TextAsset).text;
    }

    protected override void OnHide()
    {
        base.OnHide();
        agreeAction = null;
    }

    private string GetPath()
    {
        // For example, language code "en-US" gives the Resources path "Protocol/protocol_en-us".
        return "Protocol/protocol_" + LocalizationManager.CurrentLanguageCode.ToLower();
    }
}
