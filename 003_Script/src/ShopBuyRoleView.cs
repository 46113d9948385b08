/*
 * Confirmation dialog for buying a role. Show stores the item and fills in the thumbnail, coin
 * price and localized name; Confirm sends ShopRoleBuy with the goods id. While the dialog is
 * enabled, success shows the success popup and raises BuyRoleCallBack. It then refreshes the role
 * list from the reply's equipped ids, rebuilds the bag content from those ids and closes. A
 * failure shows an alert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;
using Alert = Script.UILogic.Component.Alert;

public class ShopBuyRoleView : MonoBehaviour
{
    public Button ConfirmBtn;
    public Button CancleBtn;
    public Button CloseBtn;

    public Image RoleImg;

    public Text TipsNumText;
    public Text NameText;

    private Script.Interfaces.IShopItemData _shopItemData;

    public ShopBuyRoleSuccessView SuccessView;
    public ShopBuyRoleFailView FailView;

    /// <summary>
    /// ShopShowRoleView hides its buy button when this fires.
    /// </summary>
    public event Action<ShopRoleBuyCallbackMessage> BuyRoleCallBack;
    
    public Script.UILogic.Shop.ShopRoleContent ContentView;
    
	public Script.UILogic.Shop.ShopBagContent BagContentView;
    // Use this for initialization
    void Start()
    {
        CloseBtn.onClick.AddListener(OnClose);
        ConfirmBtn.onClick.AddListener(OnConfirm);
        CancleBtn.onClick.AddListener(OnCancle);
	}
    private void OnEnable()
    {
        if (GameManager.GetInstance() != null)
        {
            GameManager.GetInstance().GetModule<ShopModule>().OnBuySuccess += OnBuySuccess;
            GameManager.GetInstance().GetModule<ShopModule>().OnBuyFail += OnBuyFailed;
        }
    }
    private void OnDisable()
    {
        if (GameManager.GetInstance() != null)
        {
            GameManager.GetInstance().GetModule<ShopModule>().OnBuySuccess -= OnBuySuccess;
            GameManager.GetInstance().GetModule<ShopModule>().OnBuyFail -= OnBuyFailed;
        }
    }
    void OnCancle()
    {
        OnClose();
    }
    void OnConfirm()
    {
        ShopRoleBuy message = new ShopRoleBuy();
        message.idStr = _shopItemData.GoodsId.ToString();
        NetManager.GetInstance().SendCmdRequest(message);
    }
    void OnClose()
    {
        this.gameObject.SetActive(false);
    }
    public void Show(Script.Interfaces.IShopItemData data)
    {
        this.gameObject.SetActive(true);
        _shopItemData = data;
        RoleImg.sprite = ResourceModule.CreateUISprite(data.ThumbPath, RoleImg.rectTransform.rect);
        TipsNumText.text = data.CoinPrice.ToString();
        NameText.text = I2.Loc.LocalizationManager.GetTranslation(data.Name);
    }
    public void OnBuyFailed(int code,string errorMessage)
    {
        Alert.ShowWithKey(errorMessage ?? "",AlertShowType.Return);
    }
    public void OnBuySuccess(ShopRoleBuyCallbackMessage  message)
    {
        SuccessView.Show(_shopItemData);
        ShopRoleBuyCallbackMessage  shopRoleBuy = message;
        BuyRoleCallBack?.Invoke(shopRoleBuy);
        //刷新角色穿戴
        List<int> ids = new List<int>();
        string equips = shopRoleBuy.equips;
        // Parsed as a comma-separated list, e.g. "12,34" gives [12, 34]; an empty string gives no
        // ids.
        if (equips!="")
        {
            string[] idStrs = equips.Split(',');
            foreach (string idStr in idStrs)
            {
                int num = int.Parse(idStr);
                ids.Add(num);
            }
        }
        ContentView.SetIdList(ids);
        ContentView.RefreshItem();
        //添加进背包
        ShopGoodsConfigData shopRoleDatas = GameManager.GetInstance().GetManager<DataConfigManager>().GetConfigData<ShopGoodsConfigData>("shop_goods");
        ItemConfigData itemConfigs = DataConfigManager.GetInstance().GetConfigData<ItemConfigData>("item_data");
        List<Script.Interfaces.IShopItemData> shopDatas = new List<Script.Interfaces.IShopItemData>();
        foreach (int id in ids)
        {
            // Only ids from 510000 to 519999 become bag entries; e.g. equips "510002,520003" looks
            // up only 510002. Its shop data comes from the goods config by item id, and its model
            // path, type and slot data come from the item config.
            if (id < 520000 && id >= 510000)
            {
                ShopGoodsConfigItem shopRole = shopRoleDatas.GetShopRoleDataByItemId(id);
                shopDatas.Add(new Script.UILogic.Shop.ShopItemData()
                {
                    GoodsId = shopRole.GoodsId,
                    ItemId = shopRole.ItemId,
                    ThumbPath = GameConfigData.GetImageRootPath(Path.Combine("shop", shopRole.ImgPath)),
                    ModelPath = itemConfigs.GetItemDataById(shopRole.ItemId).ResPath,
                    ItemType = itemConfigs.GetItemDataById(shopRole.ItemId).TypeID,
                    Name = shopRole.ItemName,
                    CoinPrice = shopRole.CoinPrice,
                    DiamondPrice = shopRole.DiamondPrice,
                    RMBPrice = shopRole.RMBRPrice,
                    Num = shopRole.Num,
                    LimitNum = shopRole.Num,
                    DisNum = shopRole.Num,
                    Desc = shopRole.Des,
                    IsCanFit = shopRole.IsCanFit,
                    NeedSlot = itemConfigs.GetItemDataById(shopRole.ItemId).NeedSlot,
                    SlotName = itemConfigs.GetItemDataById(shopRole.ItemId).SlotName,
                    ShopTypes = shopRole.ShopTypes
                });
            }
        }
        // SetData receives only the entries built from this reply; if no id falls in the range,
        // the list is empty.
        BagContentView.SetData(shopDatas);
        OnClose();
    }
}
