/*
 * List entry for a daily stage that is shown as either normal or locked and displays an hp number.
 * Clicks on the item are passed on through OnClick with the item itself. The locked button plays a
 * click sound and shows an alert.
 */
using System;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.UILogic.Component;
using Script.UILogic.RemoteLevel;
using UnityEngine;
using UnityEngine.UI;

public class DailyStageItem : LevelItem
{
    public GameObject normalGo;
    public GameObject lockedGo;
    public GameObject avatarGo;
    public GameObject finishGo;
    public Button lockedBtn;
    public Action<DailyStageItem> OnClick;
    public Text hpText;
    private int hp;

    protected override void Init()
    {
        base.Init();
        lockedBtn.onClick.AddListener(OnLockedBtn);

        // Drops the listeners ItemBtn had up to this point, so a click only raises OnClick.
        ItemBtn.onClick.RemoveAllListeners();
        ItemBtn.onClick.AddListener(OnBtnItem);
    }

    private void OnBtnItem()
    {
        OnClick?.Invoke(this);
    }

    private void OnLockedBtn()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        Alert.Show("请先完成上一关卡", AlertShowType.Return, null, AlertStyle.Default);
    }

    /// <summary>
    /// Any state other than 0 or 1 hides the normal, avatar, locked and difficulty objects alike;
    /// finishGo is not changed here.
    /// </summary>
    public void SetState(int state)
    {
        //0为正常状态
        normalGo.SetActive(state == 0);
        avatarGo.SetActive(state == 0);

        //1为锁住
        lockedGo.SetActive(state == 1);

        LevelDifficultyItem.gameObject.SetActive(state == 0);
    }

    public void SetHp(int hp)
    {
        this.hp = hp;
        hpText.text = hp.ToString();
    }
}
