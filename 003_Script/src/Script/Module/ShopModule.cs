/*
 * Keeps the client's set of owned shop item ids and sends the shop commands that change it.
 * Logging in triggers a bag list request, and its reply rebuilds the set when type is 0. A
 * purchase reply updates the diamond and coin balances and adds the bought ids. Other code reads
 * the set through HasBagItem and GetOfficialMats, or edits it directly with AddBagItem and
 * RemoveBagItem.
 */
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;
using System.Collections.Generic;
using System.Linq;

namespace Script.Module
{
	public class ShopModule : GameModuleBase
	{
		public event global::System.Action<ShopItemListCallbackMessage> OnBagListSuccess;
		public event global::System.Action<int, string> OnBagListFail;
		public event global::System.Action<ShopRoleBuyCallbackMessage> OnBuySuccess;
		public event global::System.Action<int, string> OnBuyFail;

		private NetResponseHandler<ShopItemListCallbackMessage> bagListHander = new NetResponseHandler<ShopItemListCallbackMessage>(CmdId.ShopItemList);
		private NetResponseHandler<ShopRoleBuyCallbackMessage> buyHander = new NetResponseHandler<ShopRoleBuyCallbackMessage>(CmdId.ShopRoleBuy);
		/// <summary>
		/// Owned item ids with no duplicates; AddBagItem enforces this.
		/// </summary>
		private List<int> allItems = new List<int>();
		private OfficialGoodsConfig officialGoodsConfig;
		protected override void OnInited()
		{
			bagListHander.OnErrorEvent += OnRequestError;
			bagListHander.OnSuccessEvent += (ShopItemListCallbackMessage msg) =>
			{
				InitBag(msg.type, msg.equips);
				OnBagListSuccess?.Invoke(msg);
			};

			buyHander.OnErrorEvent += OnBuyFailEvent; 
			buyHander.OnSuccessEvent += (ShopRoleBuyCallbackMessage msg) =>
			{
				GetModule<CurrencyModule>().SetCurrency(CurrencyType.Diamond, msg.cash); // 更新钻石剩余量
				GetModule<CurrencyModule>().SetCurrency(CurrencyType.Coin, msg.money); // 更新金币剩余量
				InitBag(-1, msg.equips);//-1无效类型 用于判断减少新增等逻辑
				OnBuySuccess?.Invoke(msg);
			};

			GetModule<AccountModule>().LoginSuccessedEvent += OnLogin;
		}
		private void OnBuyFailEvent(int code, string e)
		{
			OnBuyFail?.Invoke(code, e);
		}
		private void OnLogin()
		{
			GetBagItems();
		}
		/// <summary>
		/// Type 0 clears the set first, and any other type only adds to it. equips is a
		/// comma-separated list wrapped in brackets so it parses as a JSON array: "3,7,12" becomes
		/// [3, 7, 12], and each id is added once. A null or empty string changes nothing beyond the
		/// clear.
		/// </summary>
		private void InitBag(int type, string equips)
		{
			if (type == 0)
			{
				allItems.Clear();
			}
			if (!string.IsNullOrEmpty(equips))
			{
				int[] equipItems = Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>("[" + equips + "]");
				if (equipItems != null)
				{
					foreach (int id in equipItems)
					{
						AddBagItem(id);
					}
				}
			}
		}
		public void AddBagItem(int id)
		{
			if (allItems.Contains(id) == false)
			{
				allItems.Add(id);
			}
		}
		public void RemoveBagItem(int id)
		{
			allItems.Remove(id);
		}
		public bool HasBagItem(int id)
		{
			return allItems.Contains(id);
		}

		/// <summary>
		/// Requests up to 1000 items of the given type; if sending fails, OnNetworkSendError shows
		/// a connection alert.
		/// </summary>
		public void GetBagItems(int type = 0)
		{
			ShopItemList message = new ShopItemList
			{
				type = type,
				pageSize = 1000
			};
			NetManager.GetInstance().SendCmdRequest(message);
			NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
		}
		/// <summary>
		/// Loads the goods config on the first call. Ids from 550000 up to but not including 560000
		/// are mapped to their package ids, so 551234 adds its config entry's packageID and 560000
		/// is skipped.
		/// </summary>
		public List<int> GetOfficialMats()
		{
			if (officialGoodsConfig == null)
			{
				officialGoodsConfig = DataConfigManager.GetInstance().GetConfigData<OfficialGoodsConfig>("official_shop_goods");
			}
			List<int> ids = new List<int>();
			foreach (var id in allItems)
			{
				if(id >= 550000 && id < 560000){
					OfficialGoods good = officialGoodsConfig.GetItem(id);
					ids.Add(good.packageID);
				}
			}
			return ids;
		}


		/// <summary>
		/// Sends the id as a string; the reply is handled by the buy handler set up in OnInited.
		/// </summary>
		public void BuyItem(long item)
		{
			ShopRoleBuy message = new ShopRoleBuy
			{
				idStr = item.ToString(),
			};
			NetManager.GetInstance().SendCmdRequest(message);
		}
		
		private void OnRequestError(int code, string error)
		{
			PromptText.ShowWithKey(NetError.GetErrorMessageKey(code, error));
		}

		private void OnNetworkSendError()
		{
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
			Alert.ShowWithKey("net_connect_error", AlertShowType.OK_Cancel);
		}

	}
}
