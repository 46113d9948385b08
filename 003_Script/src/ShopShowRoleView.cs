/*
 * Preview panel for a shop role. Show fills in the localized name and description and hides the
 * buy button if the item is already owned. It then opens the dressing mirror on the item with a
 * fixed clothes id list and "Idle". Buy raises BuyEvent with the shown item, a successful purchase
 * reported by the buy view hides the buy button, and closing also closes the mirror.
 */
using System;
using Script.Manager.Game;
using Script.Module.DrassingMirror;
using Script.Net;
using UnityEngine;
using UnityEngine.UI;

public class ShopShowRoleView : MonoBehaviour
{
    public Button CloseBtn;
    public Text NameText;
    public Text InfoText;
    public Button BuyBtn;
    private Script.Interfaces.IShopItemData _itemData;
    public ShopBuyRoleView _buyRoleView;
    
    public event Action<Script.Interfaces.IShopItemData> BuyEvent;

    private void Start()
    {
        CloseBtn.onClick.AddListener(OnClose);
        BuyBtn.onClick.AddListener(OnBuy);
        // Any successful purchase through _buyRoleView hides this panel's buy button, whatever
        // item was bought.
        _buyRoleView.BuyRoleCallBack += OnRoleBuy;
    }
    void OnRoleBuy(ShopRoleBuyCallbackMessage obj)
    {
        BuyBtn.gameObject.SetActive(false);
    }
    void OnClose()
    {
        this.gameObject.SetActive(false);
        GameManager.GetInstance().GetModule<DrassingMirror>().CloseMirror();
    }

    void OnBuy()
    {
        // This only raises BuyEvent; its receivers handle the purchase, and _itemData is null
        // until Show has run.
        BuyEvent?.Invoke(_itemData);
    }
    private void Update()
    {
        
    }
    public void Show(Script.Interfaces.IShopItemData data)
    {
        this.gameObject.SetActive(true);
        NameText.text = I2.Loc.LocalizationManager.GetTranslation(data.Name);
        InfoText.text = I2.Loc.LocalizationManager.GetTranslation(data.Desc);
        _itemData = data;
        BuyBtn.gameObject.SetActive(!data.isHas);

        int[] clothesIds;
        clothesIds = new int[]{520003,520006,520001,520004,520002};
        GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(data.ItemId, clothesIds, "Idle");
    }
}
