/*
 * Displays a producer's statistics and the privileges that come with their producer level. Start
 * fills the caption labels with localized text, wires the contract button and its tip overlay, and
 * formats the account's contract timestamp into the tip. OnSHow activates the view, subscribes
 * ProcessMessage to the account module's producer-level event and sends a ProducerLevelMessage for
 * the current account. When the reply arrives, ProcessMessage writes the server figures, reads
 * that level's config row for the privilege values, sizes the experience bar and then unsubscribes
 * itself.
 */
using I2.Loc;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Net;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BasicInfoView : MonoBehaviour
{
    /// <summary>
    /// Value labels below are written only by ProcessMessage from the server reply and the level
    /// config.
    /// </summary>
    public Text WorldRankNum;
    public Text TotalPlayNum;
    public Text PlayerTotalLikeNum;
    public Text LevelTotalLikeNum;
    public Text TotalFollowNum;
    public Text UploadLevelAllowNum;
    public Text SellResObtainDiamondRateNum;
    public Text BuilderRankNum;
    public Text ADSeparateRateNum;
    public Text VerifyPriorityNum;
    public RectTransform ExpBar;
    public Text ExpNum;
    public Text LevelNum;
    public GameObject Yes;
    public GameObject No;


    /// <summary>
    /// Caption labels, filled once in Start from localization keys.
    /// </summary>
    public Text WorldRankText;
    public Text TotalPlayText;
    public Text TotalPlayerLike;
    public Text TotalLevelLike;
    public Text TotalFollowed;


    public Text ExpText;

    public Text UploadLevelAllowText;
    public Text SellResObtainDiamondRateText;
    public Text SellResObtainGoldRateText;
    public Text BuilderRankText;
    public Text ADSeparateRateText;
    public Text VerifyPriorityText;


    public GameObject BuilderRankNo;

    public GameObject TipsObj;

    public Button SignedBtn;

    public Button TipsBgBtn;

    public Text TipsText;

    void Start()
    {
        WorldRankText.text = LocalizationManager.GetTranslation("producer_rank");
        TotalPlayText.text = LocalizationManager.GetTranslation("producer_total_played");
        TotalPlayerLike.text = LocalizationManager.GetTranslation("producer_total_playerliked");
        TotalLevelLike.text = LocalizationManager.GetTranslation("producer_total_leveliked");
        TotalFollowed.text = LocalizationManager.GetTranslation("producer_total_followed");
        UploadLevelAllowText.text = LocalizationManager.GetTranslation("producer_upload");
        SellResObtainDiamondRateText.text = LocalizationManager.GetTranslation("producer_selldiamond");
        SellResObtainGoldRateText.text = LocalizationManager.GetTranslation("producer_sellgold");
        BuilderRankText.text = LocalizationManager.GetTranslation("producer_builderrank");
        ADSeparateRateText.text = LocalizationManager.GetTranslation("producer_adrate");
        VerifyPriorityText.text = LocalizationManager.GetTranslation("producer_verifypriority");

        ExpText.text = LocalizationManager.GetTranslation("producer_exp");

        SignedBtn.onClick.AddListener(OnSigned);

        TipsBgBtn.onClick.AddListener(OnTipsBg);



        // The contract flag and the contract timestamp are read once here, so a change to the
        // account later is not reflected until Start runs on a new instance.
        var accMo = GameManager.GetInstance().GetModule<AccountModule>();

        var isContractor = accMo.CurrentAccount.roleData.isContractor;
        var contDttm = accMo.CurrentAccount.roleData.conDttm;

        // Any nonzero contract flag shows the button that opens the contract-date tip.
        SignedBtn.gameObject.SetActive(isContractor != 0);

        // The stored value is treated as Unix milliseconds; see ConvertLongDateTime.
        var dateTime = ConvertLongDateTime(contDttm);

        TipsText.text = dateTime.ToString();

    }

    void OnSigned()
    {
        TipsObj.SetActive(true);
     
    }

    void OnTipsBg()
    {
        TipsObj.SetActive(false);
    }

    /// <summary>  
    /// unix时间戳（毫秒）转化成本地时间（DateTime格式）  
    /// </summary>  
    /// <param name="d">指定时间long类型</param>  
    public static DateTime ConvertLongDateTime(long d)
    {
        // The epoch is shifted into the local time zone first, so the result is local time.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));


        // Appending four zeros multiplies by 10,000, turning milliseconds into 100-nanosecond
        // ticks: 1500 ms becomes 15,000,000 ticks, which is 1.5 seconds.
        long lTime = long.Parse(d + "0000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }

    public void OnSHow()
    {
        gameObject.SetActive(true);


        // Subscribed before the request is sent, so the handler is already attached when the reply
        // event fires.
        GameManager.GetInstance().GetModule<AccountModule>().OnProducerLevelSuccess += ProcessMessage;

        ProducerLevelMessage message = new ProducerLevelMessage()
        {
            accId = GameManager.GetInstance().GetModule<AccountModule>().GetIndex(),
        };
        NetManager.GetInstance().SendCmdRequest(message);
    }

    public void OnHide()
    {
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        
    }

    private void OnDisable()
    {
        
    }

    void ProcessMessage(ProducerLevelDataCallbackMessage message)
    {
        WorldRankNum.text = message.rank.ToString();
        TotalPlayNum.text = message.playedNum.ToString();
        PlayerTotalLikeNum.text = message.votingNum.ToString();
        LevelTotalLikeNum.text = message.levelVotingNum.ToString();
        TotalFollowNum.text = message.favoritesNum.ToString();

        // Every privilege below comes from the config row for the level the server reports.
        ProducerLevelConfigData config = GameManager.GetInstance().GetManager<DataConfigManager>().GetConfigData<ProducerLevelConfigData>("producerLevel_data");
        UploadLevelAllowNum.text = config.GetItemDataByLevel(message.level).UploadLevelAllow.ToString();
        // Shows the share the producer keeps, not the rate itself: a rate of 0.25 gives 1 - 0.25 =
        // 0.75, so the label reads 75%.
        SellResObtainDiamondRateNum.text = (Math.Round(1 - config.GetItemDataByLevel(message.level).SellResObtainDiamondRate, 2) * 100) + "%";


        // Rank 0 hides the text label and shows BuilderRankNo instead; 1 to 10 set coloured rank
        // text; any other value leaves the previous text.
        switch (config.GetItemDataByLevel(message.level).BuilderRank) {
            case 0:
                //没有解锁
                BuilderRankNum.text = "<color=#ec8d00>X</color>";
                BuilderRankNum.gameObject.SetActive(false);
                BuilderRankNo.SetActive(true);
                break;
            case 1:
                //青铜
                BuilderRankNum.text = "<color=#ec8d00>青铜</color>";
                break;
            case 2:
                //白银
                BuilderRankNum.text = "<color=#e3e3e3>白银</color>";
                break;
            case 3:
                //黄金
                BuilderRankNum.text = "<color=#f2db00>黄金</color>";
                break;
            case 4:
                //翡翠
                BuilderRankNum.text = "<color=#09e52a>翡翠</color>";
                break;
            case 5:
                //钻石
                BuilderRankNum.text = "<color=#3bceff>钻石</color>";
                break;
            case 6:
                //大师
                BuilderRankNum.text = "<color=#dc4fff>大师</color>";
                break;
            case 7:
                //钻石en
                BuilderRankNum.text = "<color=#00C0FF>Diamond</color>";
                break;
            case 8:
                //大师en
                BuilderRankNum.text = "<color=#CC22DB>Master</color>";
                break;
            case 9:
                //传奇en
                BuilderRankNum.text = "<color=#FF00B1>Legend</color>";
                break;
            case 10:
                //不朽en
                BuilderRankNum.text = "<color=#FF0000>Immortal</color>";
                break;
        }


        // Multiplied with no rounding, so a rate of 0.5 shows 50%.
        ADSeparateRateNum.text = (config.GetItemDataByLevel(message.level).ADSeparateRate*100) + "%";
        VerifyPriorityNum.text = config.GetItemDataByLevel(message.level).VerifyPriority.ToString();
        // Priority 0 turns on the No marker and 1 turns on Yes; neither marker is turned off here,
        // and other values change neither.
        if (config.GetItemDataByLevel(message.level).VerifyPriority == 0)
        {
            No.SetActive(true);
        }
        else if (config.GetItemDataByLevel(message.level).VerifyPriority == 1)
        {
            Yes.SetActive(true);
        }

        // The bar width scales with progress toward the next level, up to 386 units, at a fixed
        // height of 28. The float cast forces fractional division: 50 of 200 exp gives 0.25 × 386
        // = 96.5.
        ExpBar.sizeDelta = new Vector2((float)message.exp / config.GetItemDataByLevel(message.level).NextLevelExp * 386, 28);
        ExpNum.text = message.exp + "/"+ config.GetItemDataByLevel(message.level).NextLevelExp;
        LevelNum.text = "Lv  " + message.level;

        // Detaching after one reply keeps later producer-level events from rewriting this view
        // until OnSHow subscribes again.
        GameManager.GetInstance().GetModule<AccountModule>().OnProducerLevelSuccess -= ProcessMessage;
    }
}
