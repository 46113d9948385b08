/*
 * Confirmation dialog for buying a clothes item with coins. Show stores the item and fills in the
 * price, localized name and thumbnail; Confirm, which reads the stored item, sends a ShopRoleBuy
 * request with its goods id. The shop module's replies are handled only while the dialog is
 * enabled. On success it shows the success view, raises BuyClothesCallBack, refreshes the clothes
 * list with the equipped ids from the reply and closes.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Game;
using Script.Module;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;
using Alert = Script.UILogic.Component.Alert;

public class ShopBuyClothesView : MonoBehaviour
{

    public Button ConfirmBtn;
    public Button CancleBtn;
    public Button CloseBtn;

    public Image RoleImg;

    public Text NumText;
    public Text NameText;

    private Script.Interfaces.IShopItemData _shopItemData;

    public ShopBuyRoleSuccessView SuccessView;
    public ShopBuyRoleFailView FailView;

    public event Action<ShopRoleBuyCallbackMessage> BuyClothesCallBack;
    
    public Script.UILogic.Shop.ShopClothesContent ContentView;

	// Use this for initialization
	void Start () {
        CloseBtn.onClick.AddListener(OnClose);
        ConfirmBtn.onClick.AddListener(OnConfirm);
        CancleBtn.onClick.AddListener(OnCancle);
	}
    /// <summary>
    /// Any other enabled buy dialog subscribed to these same module events also handles each reply.
    /// </summary>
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
    /// <summary>
    /// Confirm only sends the request; the dialog stays open until a success reply arrives, and a
    /// failure leaves it open behind an alert.
    /// </summary>
    void OnConfirm()
    {
        Script.Manager.Net.ShopRoleBuy message = new Script.Manager.Net.ShopRoleBuy();
        message.idStr = _shopItemData.GoodsId.ToString();
        Script.Manager.Net.NetManager.GetInstance().SendCmdRequest(message);
    }
    void OnClose()
    {
        this.gameObject.SetActive(false);
    }
    public void Show(Script.Interfaces.IShopItemData data)
    {
        this.gameObject.SetActive(true);
        _shopItemData = data;
        NumText.text = data.CoinPrice.ToString();
		NameText.text = I2.Loc.LocalizationManager.GetTranslation(data.Name);
		RoleImg.sprite = ResourceModule.CreateUISprite(data.ThumbPath, RoleImg.rectTransform.rect);
    }
    void OnBuyFailed(int code,string errorMessage)
    {
        // A null message is replaced by an empty key.
        Alert.ShowWithKey(errorMessage ?? "", AlertShowType.Return);
    }

    void OnBuySuccess(ShopRoleBuyCallbackMessage message)
    {
        // The success view takes the stored item before OnClose deactivates this object, which
        // also removes the listeners through OnDisable.
        SuccessView.Show(_shopItemData);
        BuyClothesCallBack?.Invoke(message);
        List<int> ids = new List<int>();
        string equips = message.equips;
        // equips is a comma-separated id list, e.g. "12,34" becomes [12, 34]; an empty string
        // gives an empty list.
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
        OnClose();
    }
}
