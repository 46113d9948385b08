/*
 * Popup for a share reward. It handles the RewardEvent dispatched by ShareItem and skips share
 * types 10 and 3. For resurrection rewards it sets the icon and amount text, then shows itself.
 * Closing it also dispatches HideEvent, so SharePanel hides too.
 */
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.UILogic.Common;
using Script.UILogic.Shop;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ShareRewardPanel : CommonPanel
{
	public Button CloseBtn;
	public Image Icon202;
	public Image Icon401;
	public Text Num;

	protected override void OnInited()
	{
		base.OnInited();
		AddListener();
	}

	private void AddListener()
	{
		CloseBtn.onClick.AddListener(OnClose);
		_uiEventCenter.AddEventListener("ShareEvent.RewardEvent", OnShareReward);
	}
	
	private void RemoveListener()
	{
		CloseBtn.onClick.RemoveListener(OnClose);
		_uiEventCenter.RemoveListener("ShareEvent.RewardEvent", OnShareReward);
	}

	protected override void OnShow()
	{
		base.OnShow();
		transform.SetAsLastSibling();
	}

	void OnClose()
	{
		Hide();
		_uiEventCenter.DispatchEvent(new ShareEvent("ShareEvent.HideEvent", null));
	}

	void OnShareReward(CoreEvent obj)
	{
		ShareEvent e = obj as ShareEvent;
		ShareData shareData = e.Data.ShareData;
		if (shareData.ShareType == 10)
		{
			return;
		}

		if (shareData.ShareType == 3)
		{
			return;
		}
		// For any other reward type, the icons and text keep what the previous reward set, but the
		// panel still shows.
		if (shareData.ShareRewardType1 == (int)MailRewardDataType.ResurrectionNum)
		{
			Icon202.gameObject.SetActive(false);
			Icon401.gameObject.SetActive(true);
			if (Num)
			{
				// The text is the localized label followed by "x" and the amount; for example, an
				// amount of 2 appends "x2".
				Num.text = string.Format(I2.Loc.LocalizationManager.GetTranslation("common_revive_coin") + "x{0}", shareData.RewardAmount1);
			}
		}

		Show();
	}
}
