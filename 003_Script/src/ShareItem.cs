/*
 * Shows one share-channel button of the share panel. Show stores the share config and reads the
 * account's current share count for it. A click checks the daily limit, then calls the social SDK
 * with the channel picked by Index. The SDK callback asks the request module for the share result.
 * The module's OnShareCallback event then updates the count, relive points and label and
 * dispatches a reward event. The listener is added in Start and removed in OnDestroy.
 */
using System;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Module;
using Script.Module.Account;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShareItem : MonoBehaviour
{

	public Button ItemBtn;
	public Image IconImage;
	public Text TitleText;
	public Text NumText;

	/// <summary>
	/// Indexes the four-entry channel array in Share, so it must be 0 to 3; SharePanel sets it from
	/// the slot position.
	/// </summary>
	public int Index;

	private ShareData ShareData;

	private int CurShareNum;
	
	// Use this for initialization
	void Start () {
		ItemBtn.onClick.AddListener(OnItemClick);
		AddListener();
	}

	void OnItemClick()
	{
		// A DailyTimes of zero or less means no limit. Only unlimited items dispatch the hide
		// event right after starting the share.
		if (ShareData.DailyTimes > 0)
		{
			if (CurShareNum < ShareData.DailyTimes)
			{
				Share();
			}
			else
			{
				Alert.Show("今天分享次数已达上限！",AlertShowType.Return);
			}
		}
		else
		{
			Share();
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter()
				.DispatchEvent(new ShareEvent("ShareEvent.HideEvent", null));
		}
	}

	void Share()
	{
		//WeiXin 微信好友; WeiXinCircle 微信朋友圈; QQ QQ好友; QQZone QQ空间
		string[] shareType = { "WeiXin", "WeiXinCircle", "QQ", "QQZone" };
		string imageRootPath = GameConfigData.GetImageRootPath("share");
		imageRootPath = string.Format("{0}/share", imageRootPath);
		// OnShare does not read the SDK's platform, code or message; it requests the share message
		// for this config id whatever the status.
		UgcSocial.Instance.Share(shareType[Index], "", imageRootPath, "", "", OnShare);
	}
	void OnShare(string platform, int stCode, string errorMsg)
	{
		GameManager.GetInstance().GetModule<GameRequestModule>()
			.GetShareMessage(ShareData.Id);
	}

	// Update is called once per frame
	void Update () {
		
	}

	public void Show(ShareData shareData,bool showNum)
	{
		ShareData = shareData;
		AccountInfo accountInfo = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;
		// Reading the stored count here lets OnItemClick compare against DailyTimes before any
		// callback arrives.
		CurShareNum = accountInfo.roleData.GetSharedNum(ShareData.Id);
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		RemoveListener();
	}

	private void AddListener()
	{
		GameManager.GetInstance().GetModule<GameRequestModule>().OnShareCallback += OnShareCallback;
	}
	
	private void RemoveListener()
	{
		GameManager.GetInstance().GetModule<GameRequestModule>().OnShareCallback -= OnShareCallback;
	}

	void OnShareCallback(GetShareCallbackMessage data)
	{
		// Every ShareItem listens to the same module event, and the id check filters the replies.
		// Items that show the same config all handle the reply and each dispatches a reward event.
		if (data.id == ShareData.Id)
		{
			CurShareNum = data.count;
			AccountInfo accountInfo = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;
			// A point value of zero or less leaves relivePoint unchanged.
			if (data.point > 0)
			{
				accountInfo.roleData.relivePoint = data.point;
			}
			accountInfo.roleData.SetSharedNum(data.id, data.count);
			if (NumText)
			{
				// Example: count 2 with DailyTimes 3 shows "2/3".
				NumText.text = String.Format("{0}/{1}", CurShareNum,ShareData.DailyTimes);
			}
			//给奖励
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter()
				.DispatchEvent(new ShareEvent("ShareEvent.RewardEvent",new ShareEventData{Type = ShareData.ShareType,ShareData = ShareData}));
		}
	}
}
