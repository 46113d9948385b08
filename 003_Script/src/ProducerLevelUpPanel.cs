/*
 * Shows what changed when the player's producer level went up. On start it reads the stored level
 * for the current account and looks up that level's entry and the entry for the level below it in
 * the producerLevel_data config. Each of the six stat rows shows "old→new" only when the two
 * values differ, and is hidden otherwise. Builder rank numbers are turned into names and hex
 * colours by two lookup helpers and wrapped in rich-text colour tags. The OK button only
 * deactivates the panel's GameObject.
 */
using System;
using System.IO;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Module.Resource;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;
using Path = System.IO.Path;
using I2.Loc;

public class ProducerLevelUpPanel : CommonPanel
{
    public Button OkBtn;
    public Text SellResObtainDiamondRateText;
    public Text SellResObtainGoldRateText;
    public Text UploadLevelAllowText;
    public Text BuilderRankText;
    public Text ADSeparateRateText;
    public Text VerifyPriorityText;
    /// <summary>
    /// These paired markers belong to the verify-priority row. LastYes/LastNo show the previous
    /// level's value and CurYes/CurNo show the new level's. Start turns on one of each pair only
    /// when the value is 0 or 1.
    /// </summary>
    public GameObject LastYes;

    public GameObject LastNo;

    public GameObject CurYes;

    public GameObject CurNo;

    public Text LevelText;

    public Text RewardText;

    /// <summary>
    /// Start shows or hides each of these row containers as a whole. Each pairs with a *Text field
    /// that shows the change and a *Name field that shows the localized label.
    /// </summary>
    public Transform UploadLevelAllow;
    public Transform SellResObtainDiamondRate;
    public Transform SellResObtainGoldRate;
    public Transform BuilderRank;
    public Transform ADSeparateRate;
    public Transform VerifyPriority;
    public Text UploadLevelAllowName;
    public Text SellResObtainDiamondRateName;
    public Text SellResObtainGoldRateName;
    public Text BuilderRankName;
    public Text ADSeparateRateName;
    public Text VerifyPriorityName;



    /// <summary>
    /// Unity calls Start once, on the first frame the component is enabled. So the listener is
    /// added once, and the level shown is the one stored at that moment; reactivating the panel
    /// after OnOk does not refresh the rows.
    /// </summary>
    void Start()
    {
        OkBtn.onClick.AddListener(OnOk);
        RewardText.text = "奖励";
        UploadLevelAllowName.text = LocalizationManager.GetTranslation("producer_upload");
        SellResObtainDiamondRateName.text = LocalizationManager.GetTranslation("producer_selldiamond");
        SellResObtainGoldRateName.text = LocalizationManager.GetTranslation("producer_sellgold");
        BuilderRankName.text = LocalizationManager.GetTranslation("producer_builderrank");
        ADSeparateRateName.text = LocalizationManager.GetTranslation("producer_adrate");
        VerifyPriorityName.text = LocalizationManager.GetTranslation("producer_verifypriority");
        // PlayerPrefs.GetInt returns 0 when nothing is stored under this per-account key, so an
        // account with no saved level shows 0.
        int level = PlayerPrefs.GetInt("ProducerLevel" + GameManager.GetInstance().GetModule<Script.Module.Account.AccountModule>().GetId());
        LevelText.text = level.ToString();
        // For levels 0 and 1 no comparison is made, so every change row keeps whatever active
        // state it already has.
        if (level == 1 || level == 0)
        {
            return;
        }

        ProducerLevelConfigData producerLevelData = GameManager.GetInstance().GetManager<DataConfigManager>()
            .GetConfigData<ProducerLevelConfigData>("producerLevel_data");
        // The second lookup uses level - 1. For level 5, the left side of each arrow shows level
        // 4's values.
        ProducerLevelConfigItem nowItem = producerLevelData.GetItemDataByLevel(level);
        ProducerLevelConfigItem lastItem = producerLevelData.GetItemDataByLevel(level - 1);

        if (nowItem.SellResObtainDiamondRate != lastItem.SellResObtainDiamondRate)
        {
            SellResObtainDiamondRate.gameObject.SetActive(true);
            // The stored rate is shown as its complement, rounded to two places before scaling. A
            // rate of 0.25 becomes 1 - 0.25 = 0.75, then 75%.
            var lastValue = (Math.Round(1 - lastItem.SellResObtainDiamondRate, 2) * 100) + "%";
            var goalValue = (Math.Round(1 - nowItem.SellResObtainDiamondRate, 2) * 100) + "%";

            SellResObtainDiamondRateText.text = lastValue + "→" + goalValue;
        }
        else
        {
            SellResObtainDiamondRate.gameObject.SetActive(false);
        }

        if (nowItem.SellResObtainGoldRate != lastItem.SellResObtainGoldRate)
        {
            SellResObtainGoldRate.gameObject.SetActive(true);
            // This uses the same complement as the diamond row but without Math.Round, so the
            // percentage is formatted from the unrounded double. A rate of 0.5 gives 50%.
            var lastValue = ((1 - lastItem.SellResObtainGoldRate) * 100) + "%";
            var goalValue = ((1 - nowItem.SellResObtainGoldRate) * 100) + "%";
            SellResObtainGoldRateText.text = lastValue + "→" + goalValue;
        }
        else
        {
            SellResObtainGoldRate.gameObject.SetActive(false);
        }

        if (nowItem.UploadLevelAllow != lastItem.UploadLevelAllow)
        {
            UploadLevelAllow.gameObject.SetActive(true);
            int lastValue = lastItem.UploadLevelAllow;
            int goalValue = nowItem.UploadLevelAllow;
            UploadLevelAllowText.text = lastValue + "→" + goalValue;
        }
        else
        {
            UploadLevelAllow.gameObject.SetActive(false);
        }

        if (nowItem.BuilderRank != lastItem.BuilderRank)
        {
            BuilderRank.gameObject.SetActive(true);
            // The name and the colour are looked up separately for each rank number. A rank
            // outside 0–10 gets an empty string for both.
            var lastValue = GetBuilderRankNameByLevel(lastItem.BuilderRank);
            var goalValue = GetBuilderRankNameByLevel(nowItem.BuilderRank);
            var lastRGB = GetBuilderRankRGBByLevel(lastItem.BuilderRank);
            var goalRGB = GetBuilderRankRGBByLevel(nowItem.BuilderRank);
            
            // Unity UI rich-text colour tags give each side of the arrow its own rank's hex
            // colour. The Text component must have rich text enabled for the tags to render
            // instead of showing literally.
            BuilderRankText.text = "<color=#"+lastRGB+">" + lastValue + "</color>"+"→"+"<color=#"+goalRGB+">" + goalValue + "</color>";
        }
        else
        {
            BuilderRank.gameObject.SetActive(false);
        }

        if (nowItem.ADSeparateRate != lastItem.ADSeparateRate)
        {
            ADSeparateRate.gameObject.SetActive(true);
            // Unlike the two sell rates, this rate is shown directly rather than as a complement,
            // so 0.25 becomes 25%.
            var lastValue = (lastItem.ADSeparateRate * 100) + "%";
            var goalValue = (nowItem.ADSeparateRate * 100) + "%";
            ADSeparateRateText.text = lastValue + "→" + goalValue;
        }
        else
        {
            ADSeparateRate.gameObject.SetActive(false);
        }

        if (nowItem.VerifyPriority != lastItem.VerifyPriority)
        {
            VerifyPriority.gameObject.SetActive(true);
            // Only 0 and 1 are handled; any other value leaves the matching yes/no objects as they
            // were.
            if (lastItem.VerifyPriority == 0)
            {
                LastYes.SetActive(false);
                LastNo.SetActive(true);
            }
            else if (lastItem.VerifyPriority == 1)
            {
                LastYes.SetActive(true);
                LastNo.SetActive(false);
            }

            if (nowItem.VerifyPriority == 0)
            {
                CurYes.SetActive(false);
                CurNo.SetActive(true);
            }
            else if (nowItem.VerifyPriority == 1)
            {
                CurYes.SetActive(true);
                CurNo.SetActive(false);
            }
        }
        else
        {
            VerifyPriority.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps a builder rank number from 0 to 10 to its display name; any other number returns an
    /// empty string. RewardPreviewView hard-codes the same names with matching colours.
    /// </summary>
    private string GetBuilderRankNameByLevel(int level)
    {
        string name = "";
        switch (level)
        {
            case 0:
                name = "X";
                break;
            case 1:
                name = "青铜";
                break;
            case 2:
                name = "白银";
                break;
            case 3:
                name = "黄金";
                break;
            case 4:
                name = "翡翠";
                break;
            case 5:
                name = "钻石";
                break;
            case 6:
                name = "大师";
                break;
            case 7:
                name = "Diamond";
                break;
            case 8:
                name = "Master";
                break;
            case 9:
                name = "Legend";
                break;
            case 10:
                name = "Immortal";
                break;
        }

        return name;
    }
    
    /// <summary>
    /// Returns the six-digit hex colour, without the leading #, that Start places after "color=#".
    /// Ranks 0 and 1 share one colour, and numbers outside 0–10 return an empty string.
    /// </summary>
    private string GetBuilderRankRGBByLevel(int level)
    {
        string rgb = "";
        switch (level)
        {
            case 0:
                rgb = "ec8d00";
                break;
            case 1:
                rgb = "ec8d00";
                break;
            case 2:
                rgb = "e3e3e3";
                break;
            case 3:
                rgb = "f2db00";
                break;
            case 4:
                rgb = "09e52a";
                break;
            case 5:
                rgb = "3bceff";
                break;
            case 6:
                rgb = "dc4fff";
                break;
            case 7:
                rgb = "00C0FF";
                break;
            case 8:
                rgb = "CC22DB";
                break;
            case 9:
                rgb = "FF00B1";
                break;
            case 10:
                rgb = "FF0000";
                break;
        }

        return rgb;
    }

    /// <summary>
    /// Only hides the GameObject. Start does not run again, so showing the panel later reuses the
    /// rows filled the first time.
    /// </summary>
    private void OnOk()
    {
        this.gameObject.SetActive(false);
    }
}
