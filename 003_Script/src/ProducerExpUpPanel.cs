/*
 * Shows how producer experience was earned, using fixed rates of 7 per level vote and 1 per play
 * and counting the rest of the total as asset sales. Per-account PlayerPrefs keys, suffixed with
 * the account id, hold the checkbox flag, the last known producer level and the last level
 * announced. OK uses these keys to skip the level-up panel for a level already announced. Show
 * must be called with a message before OK reads it.
 */
using I2.Loc;
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Module.UI;
using Script.Net;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
public class ProducerExpUpPanel : CommonPanel
{
    public Button OKBtn;
    public Button TipsBtn;
    public Button TipsBgBtn;
    public Button CheckBtn;
    public GameObject CheckImgObj;
    public GameObject TipsObj;
    public Text LevelVotingNumText;
    public Text PlayedText;
    public Text AssetStoreExpText;
    public Text ChangeValueExpNum;//比如：2经验
    ProducerLevelDataCallbackMessage mes;

    protected override void OnInited()
    {
        base.OnInited();
        OKBtn.onClick.AddListener(OnOk);
        TipsBtn.onClick.AddListener(OnTips);
        TipsBgBtn.onClick.AddListener(OnTipsBg);
        CheckBtn.onClick.AddListener(OnCheck);
    }
    private void OnCheck()
    {
        CheckImgObj.SetActive(!CheckImgObj.activeSelf);
        // Stores 1 when the check image is now visible, else 0.
        PlayerPrefs.SetInt("ProducerExpUpShow" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), CheckImgObj.activeSelf == true ? 1 : 0);
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Moves the panel to the end of its siblings so it draws above them.
        this.transform.SetAsLastSibling();
    }
    void OnTipsBg()
    {
        TipsObj.SetActive(false);
    }
    void OnTips()
    {
        TipsObj.SetActive(true);
    }
    void OnOk()
    {
        var level = PlayerPrefs.GetInt("ProducerLevel" + GameManager.GetInstance().GetModule<AccountModule>().GetId());
        // Example: a stored 0 and a message level of 2 store 2; the level-up panel then opens
        // unless 2 was the last level announced.
        if (level == 0) level = 1;//为0说明还没更新过，赋值为1
        if (level != mes.level)
        {
            PlayerPrefs.SetInt("ProducerLevel" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), mes.level);

            if (PlayerPrefs.GetInt("ProducerLevelShow" + GameManager.GetInstance().GetModule<AccountModule>().GetId()) != mes.level)//这个关卡等级没有弹出过
            {
                PlayerPrefs.SetInt("ProducerLevelShow" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), mes.level);

                GameManager.GetInstance().GetModule<UIModule>().GetPanelController().ShowPanel<ProducerLevelUpPanel>();
            }
        }

        Hide();
    }
    public void Show(ProducerLevelDataCallbackMessage message, int changeNum,int LevelVotingNum,int PlayedNum)
    {
        mes = message;
       var globalVar = DataConfigManager.GetInstance().GetConfigData<GlobalVarConfigData>("global_var_data");

        int levelVotingExpNum = 7;
        int playedExpNum = 1;
        LevelVotingNumText.text = "关卡点赞数:"+ LevelVotingNum+ "次,共获得"+ levelVotingExpNum* LevelVotingNum+ "制作者经验";
        PlayedText.text = "关卡被游戏次数:" + PlayedNum + "次,共获得" + playedExpNum * PlayedNum + "制作者经验";

        // Example: changeNum 30 with 2 votes and 5 plays gives 14 and 5 experience, leaving 11 for
        // asset sales; a line is hidden when its count or remainder is not positive.
        AssetStoreExpText.text = "出售素材共获得:"+ (changeNum - LevelVotingNum * levelVotingExpNum- PlayedNum* playedExpNum)+"制作者经验";

        var assetStoreExpNum = changeNum - LevelVotingNum * levelVotingExpNum - PlayedNum * playedExpNum;
        LevelVotingNumText.gameObject.SetActive(LevelVotingNum > 0);
        PlayedText.gameObject.SetActive(PlayedNum > 0);
        AssetStoreExpText.gameObject.SetActive(assetStoreExpNum > 0);


        // Shows the total as given, without the breakdown.
        ChangeValueExpNum.text = changeNum.ToString();


        var storedLevelVotingNum = PlayerPrefs.GetInt("LevelVotingNum" + GameManager.GetInstance().GetModule<AccountModule>().GetId());
        var storedPlayedNum = PlayerPrefs.GetInt("PlayedNum" + GameManager.GetInstance().GetModule<AccountModule>().GetId());
        var storedAssetStoreExp = PlayerPrefs.GetInt("AssetStoreExp" + GameManager.GetInstance().GetModule<AccountModule>().GetId());


        // The texts are set before the panel is shown.
        this.Show();
    }


}
