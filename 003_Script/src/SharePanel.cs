/*
 * Panel listing the share channels for one share type. On a ShowEvent it looks up that type's
 * entries in the share config and fills the ShareItem slots. It then picks the reward icons from
 * the last entry used, sets the title and shows itself. A HideEvent or the close button hides it.
 * Listeners are registered once, in OnInited.
 */
using System;
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Module;
using Script.Module.Account;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Shop;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SharePanel : CommonPanel
{
	public Button CloseBtn;

	public Text TitleText;
	
	public GameObject ReminderGo;
	
	public Image RewardIcon202Image1;
	public Image RewardIcon401Image1;
	public Text RewardText1;

	public Image RewardIcon202Image2;
	public Image RewardIcon401Image2;

	/// <summary>
	/// Slot order matches ShareItem.Index, which picks the channel in ShareItem.Share.
	/// </summary>
	public ShareItem[] ShareItems;
	
	protected override void OnInited()
	{
		base.OnInited();
		AddListener();
	}

	private void AddListener()
	{
		CloseBtn.onClick.AddListener(OnClose);
		_uiEventCenter.AddEventListener("ShareEvent.ShowEvent", OnShowShare);
		_uiEventCenter.AddEventListener("ShareEvent.HideEvent", OnHideShare);
	}
	
	private void RemoveListener()
	{
		CloseBtn.onClick.RemoveListener(OnClose);
		_uiEventCenter.RemoveListener("ShareEvent.ShowEvent", OnShowShare);
		_uiEventCenter.RemoveListener("ShareEvent.HideEvent", OnHideShare);
	}

	protected override void OnShow()
	{
		base.OnShow();
		// Moving the panel to the last sibling draws it above the other panels under the same
		// parent.
		transform.SetAsLastSibling();
	}

	protected override void OnHide()
	{
		base.OnHide();
	}

	void OnClose()
	{
		Hide();
	}

	void OnShowShare(CoreEvent obj)
	{
		ShareEvent e = obj as ShareEvent;
		int shareType = e.Data.Type;
		Dictionary<int,ShareData> dataDic = DataConfigManager.GetInstance().GetConfigData<ShareConfigData>("share_data").GetShareDatas(shareType);
		ShareData shareData = null;
		if (dataDic.Count > 0)
		{
			// With a single entry, only key 0 is used, and every slot shows that same entry, one
			// per channel. If the only key is not 0, slots keep their previous state and shareData
			// stays null, so the icons and title are left unchanged, yet the panel still shows.
			if (dataDic.Count == 1)
			{
				foreach (KeyValuePair<int,ShareData> keyValuePair in dataDic)
				{
					int key = keyValuePair.Key;
					ShareData value = keyValuePair.Value;
					if (key == 0)
					{
						shareData = value;
						for (int i = 0; i < ShareItems.Length; i++)
						{
							ShareItem item = ShareItems[i];
							item.Index = i; 
							item.Show(value,value.DailyTimes > 1);
						}

						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < ShareItems.Length; i++)
				{
					ShareItem item = ShareItems[i];
					// With several entries, slot i shows the entry keyed i + 1. For example, keys
					// 1 and 3 fill slots 0 and 2 and hide the rest. shareData ends as the entry of
					// the highest slot filled.
					int index = i + 1;
					item.Hide();
					item.Index = i; 
					if (dataDic.ContainsKey(index))
					{
						ShareData value = dataDic[index];
						shareData = value;
						item.Show(value,true);
					}
				}
			}

		}
		else
		{
			for (int i = 0; i < ShareItems.Length; i++)
			{
				ShareItem item = ShareItems[i];
				item.Index = i; 
				item.Hide();
			}
		}

		// The icons follow ShareRewardType1 of that chosen entry; any other reward type hides the
		// whole reminder group.
		if (shareData != null)
		{
			if (shareData.ShareRewardType1 == (int)MailRewardDataType.Vigor)
			{
				ReminderGo.SetActive(true);
				RewardIcon202Image1.gameObject.SetActive(true);
				RewardIcon401Image1.gameObject.SetActive(false);
				RewardIcon202Image2.gameObject.SetActive(false);
				RewardIcon401Image2.gameObject.SetActive(false);
			}
			else if (shareData.ShareRewardType1 == (int)MailRewardDataType.ResurrectionNum)
			{
				ReminderGo.SetActive(true);
				RewardIcon202Image1.gameObject.SetActive(false);
				RewardIcon401Image1.gameObject.SetActive(true);
				RewardIcon202Image2.gameObject.SetActive(false);
				RewardIcon401Image2.gameObject.SetActive(true);
			}
			else
			{
				ReminderGo.SetActive(false);
			}

			if (RewardText1)
			{
				RewardText1.text = shareData.RewardAmount1.ToString();
			}

			if (TitleText)
			{
				// The counter appears only for a single entry with a daily limit, e.g. "Title
				// (1/3)", with the count taken from the account's role data.
				if (dataDic.Count == 1 && shareData.DailyTimes > 0)
				{
					int sheardNum = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData.GetSharedNum(shareData.Id);
					TitleText.text = shareData.Title + " (" +sheardNum + "/"+shareData.DailyTimes+")";
				}
				else
				{
					TitleText.text = shareData.Title;
				}  
			}
		}
		Show();
	}

	void OnHideShare(CoreEvent obj)
	{
		Hide();
	}
}
