/*
 * Builds a scrollable table that compares every producer level. It has a header per level with a
 * rank flag image, a column of row labels, and a grid of cells filled row by row from the
 * producerLevel_data config. All grid cells are cloned from one template into the same parent.
 * When the stored level is in range, each row gets one cell per level plus one extra cell, placed
 * just before the player's level, that reads the config entry for -1, and a marker is placed in
 * the header row. Update keeps the headers and labels aligned with the scrolled grid every frame,
 * and a tips popup shows either the contract time or a fixed message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Path = System.IO.Path;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Config.ConfigData;
using Script.Module.Resource;
using I2.Loc;


public class RewardPreviewView :MonoBehaviour
{

    public Transform middleTrans;
    public Transform topTrans;
    public Transform leftTrans;

    /// <summary>
    /// Start clones these templates for grid cells, level headers and row labels. They stay active
    /// while cloning and are hidden at the end of Start, so only the clones show. SignItem is not
    /// cloned; it is moved and shown in the header row.
    /// </summary>
    public GameObject MiddleItem;
    public GameObject TopItem;
    public GameObject LeftItem;
    public GameObject SignItem;

    private DataConfigManager configManager;
    private ProducerLevelConfigData producerLevelData;

    public Transform MiddleRoot; //中部滑动容器
    public GameObject TipsObj;
    public Button SignedBtn;
    public Button TipsBgBtn;
    public Text TipsText;
    public Text TipsTitleText;
    public Transform TipsBaseTrans;

    /// <summary>
    /// Number of levels
    /// </summary>
    private int dataNum;
    
    /// <summary>
    /// Turns a millisecond count since the start of the Unix epoch into a DateTime. Appending four
    /// zeros to the decimal text multiplies it by 10,000, giving 100-nanosecond ticks, so d = 1500
    /// becomes 15,000,000 ticks, 1.5 seconds after the start point. The start point passes through
    /// the current time zone's ToLocalTime.
    /// </summary>
    public static   DateTime ConvertLongDateTime(long d)
     {
        DateTime dateStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // A negative d still parses, because the zeros follow the digits. A d large enough to
        // exceed long's range after the zeros are added makes long.Parse throw.
        long  longVal = long.Parse(d + "0000");//注意这里有一个0000
        TimeSpan toNow = new TimeSpan(longVal);
        return dateStart.Add(toNow);
     }

    /// <summary>
    /// Opens the tips popup; OnTipsBg closes it again when the background button is pressed.
    /// </summary>
    private void OnSigned()
    {
        TipsObj.SetActive(true);
    }

    private void OnTipsBg()
    {
        TipsObj.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Unity runs Start once per component lifetime, so the table is built only on first
        // activation; OnSHow after OnHide shows the same clones without rebuilding.
        var accountModule = GameManager.GetInstance().GetModule<Script.Module.Account.AccountModule>();
        
        var isContractor = accountModule.CurrentAccount.roleData.isContractor;
        var conDttm = accountModule.CurrentAccount.roleData.conDttm;
        SignedBtn.onClick.AddListener(OnSigned);
        TipsBgBtn.onClick.AddListener(OnTipsBg);

        // Fixed sizes are set on the header strip and the grid content, regardless of how many
        // levels the config holds.
        topTrans.GetComponent<RectTransform>().sizeDelta=new Vector2(6696,186);
        middleTrans.GetComponent<RectTransform>().sizeDelta=new Vector2(6696,752);

        // When isContractor equals 1, the popup shows the contract time from conDttm in DateTime's
        // default format. Any other value hides the title and shows a fixed message.
        if (isContractor == 1)
        {
            var signedDate = ConvertLongDateTime(conDttm);
            TipsText.text=signedDate.ToString();
        }
        else
        {
            TipsTitleText.gameObject.SetActive(false);
            TipsText.text = "您暂未成为签约作者，请与官方客服联系咨询";
        }

        // There are eight labels, one per grid row, in the order the loops below build those rows.
        // Five are localized keys, two are fixed labels for the ResUploadAllow and DailyCashOutMax
        // rows, and the last is empty for the trailing blank row.
        var leftTextArray = new string[]
        {
            LocalizationManager.GetTranslation("producer_upload"),
            LocalizationManager.GetTranslation("producer_selldiamond"),
            LocalizationManager.GetTranslation("producer_builderrank"),
            LocalizationManager.GetTranslation("producer_adrate"),
            LocalizationManager.GetTranslation("producer_verifypriority"),
            "上架素材上限",
            "每日提现上限",
            ""
        };

        configManager = GameManager.GetInstance().GetManager<DataConfigManager>();
        producerLevelData = configManager.GetConfigData<ProducerLevelConfigData>("producerLevel_data");

        //setting the final data
        dataNum = producerLevelData._producerLevelItemList.Count;

        //Level starts from 0, but 0 does not exist.
        dataNum -= 1;
        //set pos
        int id = PlayerPrefs.GetInt("ProducerLevel" + GameManager.GetInstance().GetModule<Script.Module.Account.AccountModule>().GetId());
        // A missing PlayerPrefs value reads as 0 and is treated as level 1, so the extra column
        // then sits before level 1.
        if (id == 0)
        {
            id = 1;
        }

        // Each of the seven data loops adds one cell per level from 1 to dataNum and, when i ==
        // id, one extra cell before level id's cell. With 10 levels and id 3, a row reads L1, L2,
        // extra, L3 … L10, eleven cells in all. If id is above dataNum, no row gets the extra
        // cell.
        for (int i = 1; i <= dataNum; i++)
        {
            if (i == id)
            {
                //当前等级
                GameObject currentLevelItem = Instantiate(MiddleItem);
                currentLevelItem.gameObject.SetActive(true);
                currentLevelItem.transform.SetParent(MiddleItem.transform.parent, false);
                // The extra cell reads GetItemDataByLevel(-1) rather than level id, and every data
                // row does the same for its extra cell.
                currentLevelItem.transform.Find("Text").GetComponent<Text>().text= producerLevelData.GetItemDataByLevel(-1).UploadLevelAllow.ToString();
            }

            GameObject item = Instantiate(MiddleItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(MiddleItem.transform.parent, false);
            item.transform.Find("Text").GetComponent<Text>().text= producerLevelData.GetItemDataByLevel(i).UploadLevelAllow.ToString();
        }
        
        for (int i = 1; i <= dataNum; i++)
        {
            if (i == id)
            {
                //当前等级
                GameObject currentLevelItem = Instantiate(MiddleItem);
                currentLevelItem.gameObject.SetActive(true);
                currentLevelItem.transform.SetParent(MiddleItem.transform.parent, false);
                currentLevelItem.transform.Find("Text").GetComponent<Text>().text =
                    (Math.Round(1 - producerLevelData.GetItemDataByLevel(-1).SellResObtainDiamondRate, 2) * 100) + "%";
            }

            GameObject item = Instantiate(MiddleItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(MiddleItem.transform.parent, false);
            item.transform.Find("Text").GetComponent<Text>().text =
                (Math.Round(1 - producerLevelData.GetItemDataByLevel(i).SellResObtainDiamondRate, 2) * 100) + "%";
        }

        for (int i = 1; i <= dataNum; i++)
        {
            if (i == id)
            {
                GameObject currentLevelItem = Instantiate(MiddleItem);
                currentLevelItem.gameObject.SetActive(true);
                currentLevelItem.transform.SetParent(MiddleItem.transform.parent, false);
                // Rank 0 hides the Text child and shows the template's "no" child instead. Ranks
                // 1–10 set coloured rich text with the same names and colours as
                // ProducerLevelUpPanel's helpers. Any other rank keeps the template's text.
                switch (producerLevelData.GetItemDataByLevel(-1).BuilderRank)
                {
                    case 0:
                       
                        currentLevelItem.transform.Find("Text").gameObject.SetActive(false);
                        currentLevelItem.transform.Find("no").gameObject.SetActive(true);
                
                        break;
                    case 1:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#ec8d00>青铜</color>";
                        break;
                    case 2:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#e3e3e3>白银</color>";
                        break;
                    case 3:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#f2db00>黄金</color>";
                        break;
                    case 4:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#09e52a>翡翠</color>";
                        break;
                    case 5:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#3bceff>钻石</color>";
                        break;
                    case 6:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#dc4fff>大师</color>";
                        break;
                    case 7:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#00C0FF>Diamond</color>";
                        break;
                    case 8:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#CC22DB>Master</color>";
                        break;
                    case 9:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#FF00B1>Legend</color>";
                        break;
                    case 10:
                        currentLevelItem.transform.Find("Text").GetComponent<Text>().text = "<color=#FF0000>Immortal</color>";
                        break;
                }
            }

            GameObject item = Instantiate(MiddleItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(MiddleItem.transform.parent, false);
            switch (producerLevelData.GetItemDataByLevel(i).BuilderRank)
            {
                case 0:
                    item.transform.Find("Text").gameObject.SetActive(false);
                    item.transform.Find("no").gameObject.SetActive(true);
                    break;
                case 1:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#ec8d00>青铜</color>";
                    break;
                case 2:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#e3e3e3>白银</color>";
                    break;
                case 3:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#f2db00>黄金</color>";
                    break;
                case 4:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#09e52a>翡翠</color>";
                    break;
                case 5:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#3bceff>钻石</color>";
                    break;
                case 6:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#dc4fff>大师</color>";
                    break;
                case 7:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#00C0FF>Diamond</color>";
                    break;
                case 8:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#CC22DB>Master</color>";
                    break;
                case 9:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#FF00B1>Legend</color>";
                    break;
                case 10:
                    item.transform.Find("Text").GetComponent<Text>().text = "<color=#FF0000>Immortal</color>";
                    break;
            }
        }

        for (int i = 1; i <= dataNum; i++)
        {
            if (i == id)
            {
                GameObject currentLevelItem = Instantiate(MiddleItem);
                currentLevelItem.gameObject.SetActive(true);
                currentLevelItem.transform.SetParent(MiddleItem.transform.parent, false);
                // The rate is shown directly as a percentage, not as a complement, so 0.25 gives
                // 25%.
                currentLevelItem.transform.Find("Text").GetComponent<Text>().text =(producerLevelData.GetItemDataByLevel(-1).ADSeparateRate * 100)+"%";
            }

            GameObject item = Instantiate(MiddleItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(MiddleItem.transform.parent, false);
            item.transform.Find("Text").GetComponent<Text>().text =(producerLevelData.GetItemDataByLevel(i).ADSeparateRate * 100)+"%";
        }

        for (int i = 1; i <= dataNum; i++)
        {
            if (i == id)
            {
                GameObject currentLevelItem = Instantiate(MiddleItem);
                currentLevelItem.gameObject.SetActive(true);
                currentLevelItem.transform.SetParent(MiddleItem.transform.parent, false);
                // The Text child is hidden first. Then 1 shows "yes" and 0 shows "no"; any other
                // value leaves the cell showing neither.
                currentLevelItem.transform.Find("Text").gameObject.SetActive(false);
                if (producerLevelData.GetItemDataByLevel(-1).VerifyPriority == 1)
                {
                    currentLevelItem.transform.Find("yes").gameObject.SetActive(true);
                }
                else if (producerLevelData.GetItemDataByLevel(-1).VerifyPriority == 0)
                {
                    currentLevelItem.transform.Find("no").gameObject.SetActive(true);
                }
            }

            GameObject item = Instantiate(MiddleItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(MiddleItem.transform.parent, false);
            item.transform.Find("Text").gameObject.SetActive(false);
            if (producerLevelData.GetItemDataByLevel(i).VerifyPriority == 1)
            {
                item.transform.Find("yes").gameObject.SetActive(true);
            }
            else if (producerLevelData.GetItemDataByLevel(i).VerifyPriority == 0)
            {
                item.transform.Find("no").gameObject.SetActive(true);
            }
        }
        
        
        for (int i = 1; i <= dataNum; i++)
        {
            if (i == id)
            {
                GameObject currentLevelItem = Instantiate(MiddleItem);
                currentLevelItem.gameObject.SetActive(true);
                currentLevelItem.transform.SetParent(MiddleItem.transform.parent, false);
                currentLevelItem.transform.Find("Text").GetComponent<Text>().text =(producerLevelData.GetItemDataByLevel(-1).ResUploadAllow).ToString();
            }
            GameObject item = Instantiate(MiddleItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(MiddleItem.transform.parent, false);
            item.transform.Find("Text").GetComponent<Text>().text =producerLevelData.GetItemDataByLevel(i).ResUploadAllow.ToString();
        }
        
        
        for (int i = 1; i <= dataNum; i++)
        {
            if (i == id)
            {
                GameObject currentLevelItem = Instantiate(MiddleItem);
                currentLevelItem.gameObject.SetActive(true);
                currentLevelItem.transform.SetParent(MiddleItem.transform.parent, false);
                currentLevelItem.transform.Find("Text").GetComponent<Text>().text =(producerLevelData.GetItemDataByLevel(-1).DailyCashOutMax).ToString();
            }
            GameObject item = Instantiate(MiddleItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(MiddleItem.transform.parent, false);
            item.transform.Find("Text").GetComponent<Text>().text =producerLevelData.GetItemDataByLevel(i).DailyCashOutMax.ToString();
        }
       
        
        //最后补充一个空列
        for (int i = 1; i <= dataNum + 1; i++)
        {
            // The blank trailing row has dataNum + 1 empty cells, the same count as a data row
            // that includes the extra cell. The eighth, empty label lines up with it.
            GameObject item = Instantiate(MiddleItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(MiddleItem.transform.parent, false);
            item.transform.Find("Text").GetComponent<Text>().text = "";
        }

        // SignItem is hidden up front and shown only when the header for level id is created, so a
        // stored level above dataNum leaves it hidden.
        SignItem.SetActive(false);
        for (int i = 1; i <= dataNum; i++)
        {
            GameObject levelHeader = Instantiate(TopItem);
            levelHeader.gameObject.SetActive(true);
            levelHeader.transform.SetParent(TopItem.transform.parent, false);
            levelHeader.transform.Find("Image").Find("Image").Find("Text").GetComponent<Text>().text = ("Lv  " + i);

            // Each header's flag sprite path combines the Producer folder with that level's
            // BuilderRank number and is resolved through GameConfigData.GetImageRootPath. The
            // sprite is created to fit the target Image's rect.
            string flagPath = GameConfigData.GetImageRootPath(Path.Combine("Producer",
                producerLevelData.GetItemDataByLevel(i).BuilderRank.ToString()));
            Image flagImg = levelHeader.transform.Find("Image").GetComponent<Image>();
            flagImg.sprite = ResourceModule.CreateUISprite(flagPath, flagImg.rectTransform.rect);

            if (i == id)
            {
                SignItem.SetActive(true);
                // SetSiblingIndex(id) reorders SignItem among its parent's children. Its flag uses
                // the rank from GetItemDataByLevel(-1), like the extra grid cells.
                SignItem.transform.SetSiblingIndex(id);
                string currentFlagPath = GameConfigData.GetImageRootPath(Path.Combine("Producer",
                    producerLevelData.GetItemDataByLevel(-1).BuilderRank.ToString()));
                Image currentFlagImg = SignItem.transform.Find("Image").GetComponent<Image>();
                currentFlagImg.sprite = ResourceModule.CreateUISprite(currentFlagPath, currentFlagImg.rectTransform.rect);
            }
        }

        // Exactly eight labels are cloned, so this count has to stay equal to leftTextArray's
        // length.
        for (int i = 0; i < 8; i++)
        {
            GameObject item = Instantiate(LeftItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(LeftItem.transform.parent, false);
            item.transform.Find("Text").GetComponent<Text>().text = (leftTextArray[i]);
        }

        // The templates are hidden last so they do not appear next to their clones. The clones
        // were activated one by one and are not affected.
        MiddleItem.SetActive(false);
        TopItem.SetActive(false);
        LeftItem.SetActive(false);


        //middle容器初始化定位到当前等级
        var pos = MiddleRoot.localPosition;
        // Shifts the grid left by 216 units for each level before the stored one, so it opens at
        // the player's level. id 3 moves it 432 units left, and id 1 leaves it in place.
        MiddleRoot.localPosition = new Vector3(pos.x - (216f*(id-1)),pos.y,pos.z);
       
    }

    // Update is called once per frame
    void Update()
    {
        // Every frame the header strip copies the grid's x and the label column copies its y.
        // Scrolling the grid therefore moves the headers only sideways and the labels only up and
        // down.
        topTrans.localPosition = new Vector3(middleTrans.localPosition.x, topTrans.localPosition.y, topTrans.localPosition.z);
        leftTrans.localPosition = new Vector3(leftTrans.localPosition.x, middleTrans.localPosition.y, leftTrans.localPosition.z);
        // Each frame the tips popup is moved to TipsBaseTrans's world position, so it stays with
        // that anchor as the view moves.
        TipsObj.transform.position = TipsBaseTrans.position;
    }

    /// <summary>
    /// These methods only switch the GameObject on or off. Start does not run again on later
    /// activations, so the table is not rebuilt.
    /// </summary>
    public void OnSHow()
    {
        this.gameObject.SetActive(true);
    }

    public void OnHide()
    {
        this.gameObject.SetActive(false);
    }
}
