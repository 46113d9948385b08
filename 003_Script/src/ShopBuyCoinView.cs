/*
 * Confirmation dialog for buying coins with diamonds. Show stores the item and fills in the
 * diamond price and name; Confirm sends a ShopRoleBuy request with the goods id. While the dialog
 * is enabled it handles the shop module's buy replies. Success shows the coin success view, raises
 * BuyCoinCallBack and closes; failure shows an alert.
 */
using System;
using System.Security.Cryptography;
using Script.Manager.Game;
using Script.Module;
using Script.Net;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;
using Alert = Script.UILogic.Component.Alert;

public class ShopBuyCoinView : MonoBehaviour
{

	public Button ConfirmBtn;
	public Button CancleBtn;
	public Button CloseBtn;

	public Text DiamondText;
	public Text CoinText;

	private Script.Interfaces.IShopItemData _shopItemData;

	public ShopBuyCoinSuccessView  SuccessView;

	public event Action<ShopRoleBuyCallbackMessage> BuyCoinCallBack;
	
	// Use this for initialization
	void Start () {
		CloseBtn.onClick.AddListener(OnClose);
		ConfirmBtn.onClick.AddListener(OnConfirm);
		CancleBtn.onClick.AddListener(OnCancle);
	}
	/// <summary>
	/// Any other enabled buy dialog on the same module events also handles each reply.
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
	/// Show must run first to set _shopItemData; the result comes back through OnBuySuccess or
	/// OnBuyFailed.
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
		DiamondText.text = data.DiamondPrice.ToString();
		// CoinText gets the raw item name, without translation.
		CoinText.text = data.Name;
	}
	
		
	public void OnBuyFailed(int code,string errorMessage)
	{
		Alert.ShowWithKey(errorMessage ?? "",AlertShowType.Return);
	}

	public void OnBuySuccess(ShopRoleBuyCallbackMessage message)
	{ 
		SuccessView.Show();
		BuyCoinCallBack?.Invoke(message);
		OnClose();
	}

}
