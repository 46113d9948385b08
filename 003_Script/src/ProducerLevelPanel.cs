/*
 * Producer level panel with four tabs, where each toggle's value change shows or hides its view
 * through that view's OnSHow or OnHide. Start wires the toggles and the close button, localizes
 * the captions, leaves only the basic-info view active and sets the three head icons. Contracted
 * accounts pass -1 to the icon lookup in place of a level, and other accounts pass the level
 * cached in PlayerPrefs. Show(roleData, accId) stores its arguments before calling the base Show,
 * and the OnShow override brings the panel to the front, selects the basic-info tab and asks that
 * view to load its data.
 */
using I2.Loc;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;

public class ProducerLevelPanel : CommonPanel
{
    public Toggle BasicInfoTog;
    public Toggle RewardPreviewTog;
    public Toggle ADTog;
    public Toggle CurrencyTog;
    public RewardPreviewView RPView;
    public BasicInfoView BIView;
    public ADView AdView;
    public CurrencyView CuView;
    public Button CloseBtn;
    public Text BaisicText;
    public Text RewardsText;
    public Text MyLevelText;

    /// <summary>
    /// Stored by Show(roleData, accId) for the panel's use.
    /// </summary>
    RoleData roleData;

    long accId;

    public Image ProducerHeadIcon1;
    public Image ProducerHeadIcon2;
    public Image ProducerHeadIcon3;

    void Start()
    {
        BasicInfoTog.onValueChanged.AddListener(OnBasicInfoViewClick);
        RewardPreviewTog.onValueChanged.AddListener(OnRewardPreviewClick);
        ADTog.onValueChanged.AddListener(OnAdViewClick);
        CurrencyTog.onValueChanged.AddListener(OnCurrencyViewClick);
        CloseBtn.onClick.AddListener(OnClose);

        BaisicText.text = LocalizationManager.GetTranslation("producer_basic");
        RewardsText.text = LocalizationManager.GetTranslation("producer_rewards");
        MyLevelText.text = LocalizationManager.GetTranslation("producer_mylevel");

        RPView.gameObject.SetActive(false);
        BIView.gameObject.SetActive(true);
        AdView.gameObject.SetActive(false);
        CuView.gameObject.SetActive(false);

        // The key is "ProducerLevel" plus the account id. A missing key returns 0, which is
        // treated as level 1.
        int level = PlayerPrefs.GetInt("ProducerLevel" + GameManager.GetInstance().GetModule<AccountModule>().GetId());
        if (level == 0)
            level = 1;

        // Only a flag of exactly 1 selects the contractor icons.
        if(GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData.isContractor == 1)
        {
            ResourceModule.SetProducerHeadIconByLevel(-1,ref ProducerHeadIcon1);
            ResourceModule.SetProducerHeadIconByLevel(-1, ref ProducerHeadIcon2);
            ResourceModule.SetProducerHeadIconByLevel(-1, ref ProducerHeadIcon3);
        }
        else
        {
            ResourceModule.SetProducerHeadIconByLevel(level, ref ProducerHeadIcon1);
            ResourceModule.SetProducerHeadIconByLevel(level, ref ProducerHeadIcon2);
            ResourceModule.SetProducerHeadIconByLevel(level, ref ProducerHeadIcon3);
        }


    }

    /// <summary>
    /// onValueChanged passes the toggle's new state and fires on both select and deselect, so
    /// leaving a tab hides its view.
    /// </summary>
    void OnCurrencyViewClick(bool arg0)
    {
        if (arg0)
        {
            CuView.OnSHow();
        }
        else
        {
            CuView.OnHide();
        }
    }

    void OnAdViewClick(bool arg0)
    {
        if (arg0)
        {
            AdView.OnSHow();
        }
        else
        {
            AdView.OnHide();
        }
    }

    void OnRewardPreviewClick(bool arg0)
    {
        if (arg0)
        {
            RPView.OnSHow();
        }
        else
        {
            RPView.OnHide();
        }
    }

    void OnBasicInfoViewClick(bool arg0)
    {
        if (arg0)
        {
            BIView.OnSHow();
        }
        else
        {
            BIView.OnHide();
        }
    }

    /// <summary>
    /// Records whose data the panel is shown for, then runs the normal CommonPanel show path.
    /// </summary>
    public void Show(RoleData roleData, long accId)
    {
        this.roleData = roleData;
        this.accId = accId;

        Show();
    }

    
    protected override void OnShow()
    {
        base.OnShow();

        // Moving the panel to last sibling draws it above its siblings under the same parent.
        transform.SetAsLastSibling();

        // Setting isOn raises onValueChanged only if the value changes, so BIView.OnSHow is also
        // called directly to request fresh data when the tab was already on.
        BasicInfoTog.isOn = true;
        BIView.OnSHow();
    }

    public void ProcessMessage(ProducerLevelDataCallbackMessage message)
    {
        // Reads the cached exp under "ProducerLevelExp" plus the account id and the cached level
        // with the same default of 1 used in Start.
        int exp = PlayerPrefs.GetInt("ProducerLevelExp" + GameManager.GetInstance().GetModule<AccountModule>().GetId());
        int level = PlayerPrefs.GetInt("ProducerLevel" + GameManager.GetInstance().GetModule<AccountModule>().GetId());
        if(level == 0)
            level = 1;
    }

    /// <summary>
    /// Closing only deactivates the GameObject; the stored roleData and accId remain for the next
    /// Show.
    /// </summary>
    void OnClose()
    {
        gameObject.SetActive(false);
    }
}
