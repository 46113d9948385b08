/*
 * Shows the daily challenge as a horizontal track of stage items built from the server's stage
 * list, and tracks the player's remaining tries and the reward claim. OnShow subscribes to level
 * events and requests the list, and OnRecvDailyStage rebuilds the items, placing the avatar on the
 * current stage and scrolling to it. Clicking an item opens level info when tries remain;
 * otherwise a refill alert offers sharing. Starting or reviving a level asks the server to spend a
 * try, and a pass reports completion and sets nextStage, so the next rebuild animates the avatar
 * forward. The static response handlers are shared, and the cached list response in
 * dailyStageListResp is read by the other handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Manager.Object;
using Script.Module.Account;
using Script.Module.DrassingMirror;
using Script.Net;
using Script.UILogic;
using Script.UILogic.Common;
using Script.UILogic.Component;
using Script.UILogic.RemoteLevel;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UI
{
	/// <summary>
	/// 每日闯关
	/// </summary>
	public class DailyStagePanel : CommonPanel
	{
		
		/// <summary>
		/// Hidden on every show and displayed only after a successful reward claim.
		/// </summary>
		public DailyStageRewardView rewardView;
		public Button closeBtn;
		public Button closeBtn2;

		public ScrollRect scroller;
		public DailyStageItem item0;
		public DailyStageItem item1;

		public RectTransform itemRoot;
		public GameObject avatar;

		public Text rewardCoin;
		public Text rewardExp;
		
		public Text hpText;
		
		/// <summary>
		/// Tries left; set from the list response, from the start response (clamped at zero) and
		/// from tryTime after a share reward.
		/// </summary>
		private int RemainTimes { get; set; }

		/// <summary>
		/// Three buttons, and at most one is visible: the one whose index equals the list's receive
		/// value. Index 0 shows the stages left, index 1 claims the reward and index 2 says it was
		/// already claimed.
		/// </summary>
		public List<Button> awardBtns;

		public RectTransform costTf;
		
		private RemoteLevelInfo curStage = null;
		/// <summary>
		/// Set when a pass is reported; the next rebuild then keeps start on the last finished
		/// stage and plays the advance animation from there.
		/// </summary>
		private bool nextStage = false;
		
		public List<DailyStageItem> items = new List<DailyStageItem>();

		public List<long> finishStages = new List<long>();
		
		/// <summary>
		/// Created once in OnInited while null, so each server reply is subscribed once, bound to
		/// the instance that created the handler.
		/// </summary>
		private static NetResponseHandler<GetDailyStageCallbackMessage> dailyStageListResp;
		
		private static NetResponseHandler<GetDailyStageOverCallbackMessage> dailyStageOverResp;
		
		private static NetResponseHandler<DailyStageCompleteCallbackMessage> dailyStageCompleteResp;
		
		private static NetResponseHandler<DailyStageStartCallbackMessage> dailyStageStartResp;
		
		private static NetResponseHandler<DailyStageRewardCallbackMessage> rewardResp;
		
		/// <summary>
		/// Local position of the cost template, captured in Awake and reused as the spawn point of
		/// every cost copy.
		/// </summary>
		private Vector3 startPos;
		
		private bool showCostHp = false;

		private int costHpCount = 0;

		/// <summary>
		/// Tries recorded when an item is clicked; PlayCostEffect subtracts the current tries from
		/// it to get how many cost icons to fly.
		/// </summary>
		private int lastHp = 0;
		
		/// <summary>
		/// Index in items where the avatar stands; PlayEffect advances it by one.
		/// </summary>
		private int start;
		
		private DailyStageItem curItem;

		/// <summary>
		/// True while the advance animation runs; blocks item clicks and makes CheckPlay return
		/// false.
		/// </summary>
		private bool showEffect = false;

		private void Awake()
		{
			// Templates stay hidden; only their clones in OnRecvDailyStage are activated.
			item0.gameObject.SetActive(false);
			item1.gameObject.SetActive(false);
			avatar.SetActive(false);
			// Placeholder count of 0 until the list response supplies the real number.
			awardBtns[0].GetComponentInChildren<UText>().SetTerm("daily_stage_level_left", new[] {"LEVEL", "0"});
			awardBtns[0].onClick.AddListener(OnAwardBtn0);
			awardBtns[1].onClick.AddListener(OnAwardBtn1);
			awardBtns[2].onClick.AddListener(OnAwardBtn2);
			rewardView.Hide();
			startPos = costTf.localPosition;
			costTf.gameObject.SetActive(false);
		}

		protected override void OnKeyClose()
		{
			OnClose();
		}
		
		void OnAwardBtn0()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			// Stages left is total minus finished, e.g. 10 stages with 4 finished shows 6.
			Alert.ShowWithKey("daily_stage_level_left", AlertShowType.Return, new[] {"LEVEL", (dailyStageListResp.receiveMessage.datas.Count - finishStages.Count).ToString()}, null, AlertStyle.Default);
		}
		
		void OnAwardBtn1()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			NetManager.GetInstance().SendCmdRequest( new DailyStageRewardMessage());
		}
		
		void OnAwardBtn2()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			Alert.ShowWithKey("daily_stage_reward_already", AlertShowType.Return, null, null, AlertStyle.Default);
		}

		protected override void OnInited()
		{
			base.OnInited();

			// Listeners are cleared before adding so a repeated init does not register OnClose
			// twice.
			closeBtn.onClick.RemoveAllListeners();
			closeBtn2.onClick.RemoveAllListeners();
			closeBtn.onClick.AddListener(OnClose);
			closeBtn2.onClick.AddListener(OnClose);
			if (dailyStageListResp == null)
			{
				dailyStageListResp = new NetResponseHandler<GetDailyStageCallbackMessage>(CmdId.DailyStageList);
				dailyStageListResp.OnSuccessEvent += OnRecvDailyStage;
			}

			if (dailyStageOverResp == null)
			{
				dailyStageOverResp = new NetResponseHandler<GetDailyStageOverCallbackMessage>(CmdId.DailyStageOverList);
				dailyStageOverResp.OnSuccessEvent += OnRecvDailyStageOver;
			}
			
			if (dailyStageStartResp == null)
			{
				dailyStageStartResp = new NetResponseHandler<DailyStageStartCallbackMessage>(CmdId.DailyStageStart);
				dailyStageStartResp.OnSuccessEvent += OnRecvDailyStageStart;
			}

			if (dailyStageCompleteResp == null)
			{
				dailyStageCompleteResp = new NetResponseHandler<DailyStageCompleteCallbackMessage>(CmdId.DailyStageComplete);
				dailyStageCompleteResp.OnSuccessEvent += OnRecvDailyStageComplete;
			}

			if (rewardResp == null)
			{
				rewardResp = new NetResponseHandler<DailyStageRewardCallbackMessage>(CmdId.DailyStageReward);
				rewardResp.OnSuccessEvent += OnRecvDailyStageReward;
			}
			
			// After each login the stage list is fetched again.
			_gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnLoginSuccessed;
			
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().AddEventListener("ShareEvent.RewardEvent", OnShareReward);
		}

		void OnShareReward(CoreEvent e)
		{
			var Event = e as ShareEvent;
			var data = Event.Data.ShareData;
			// Only shares from the daily stage scene count; the tries are then reset to tryTime
			// from the cached list.
			if (Event.Data.Type != (uint) ShareEventScene.DailyStage)
				return;
			RemainTimes = dailyStageListResp.receiveMessage.tryTime;
			UpdateRemainTimes();
		}

		void OnLoginSuccessed()
		{
			RequsetDailyStage();
		}

		void OnRecvDailyStageReward(DailyStageRewardCallbackMessage msg)
		{
			switch (msg.status)
			{
				case 1:
					// Status 1 is a successful claim; the item id comes from the cached list, and
					// receive is set to 2 locally to match the now visible button.
					var data = dailyStageListResp.receiveMessage;
					rewardView.Show(msg.coin, msg.addExp, data.propId, msg.level);
					GameManager.GetInstance().GetModule<AccountModule>().SetExp(msg.exp);
					for (int i = 0; i < awardBtns.Count; i++)
					{
						awardBtns[i].gameObject.SetActive(i ==2 );
					}
					dailyStageListResp.receiveMessage.receive = 2;
					break;
				case 2:
					Alert.ShowWithKey("daily_stage_reward_already", AlertShowType.Return, null, null, AlertStyle.Default);
					break;
				default:
					Alert.ShowWithKey("daily_stage_reward_fail", AlertShowType.Return, null, null, AlertStyle.Default);
					break;
			}
		}
		
		protected override void OnShow()
		{
			costTf.gameObject.SetActive(false);
			base.OnShow();
			transform.SetAsLastSibling();
			rewardView.Hide();
			StartCoroutine(OpenMirror());

			// Each handler is removed before being added so repeated shows leave exactly one
			// subscription; removing an absent delegate does nothing.
			LevelManager.GetInstance().LevelPlayInitedEvent -= OnLevelPlayInitedEvent;
			LevelManager.GetInstance().LevelStartEvent -= OnLevelStartEvent;
			// A revive goes to the same handler as a start, so it also spends a try.
			LevelManager.GetInstance().LevelAfterReviveEvent -= OnLevelStartEvent;
			LevelManager.GetInstance().LevelPlayQuitEvent -= OnLevelPlayQuitEvent;

			LevelManager.GetInstance().LevelPlayInitedEvent += OnLevelPlayInitedEvent;
			LevelManager.GetInstance().LevelStartEvent += OnLevelStartEvent;
			LevelManager.GetInstance().LevelAfterReviveEvent += OnLevelStartEvent;
			LevelManager.GetInstance().LevelPlayQuitEvent += OnLevelPlayQuitEvent;
			
			LevelManager.GetInstance().LevelPassEvent -= OnLevelPass;
			LevelManager.GetInstance().LevelFailEvent -= OnLevelFail;
			LevelManager.GetInstance().LevelPassEvent += OnLevelPass;
			LevelManager.GetInstance().LevelFailEvent += OnLevelFail;
			
			RequsetDailyStage();
		}

		IEnumerator OpenMirror()
		{
			// Waits one frame before opening the mirror, then after half a second resets position,
			// rotation and the idle animation again.
			yield return null;
			_gameManager.GetModule<DrassingMirror>().OpenMirror();
			_gameManager.GetModule<DrassingMirror>().ResetRotation();
			ObjectManager.GetInstance().GetPlayer().PlayAnimation("Idle");
			yield return new WaitForSeconds(0.5f);
			_gameManager.GetModule<DrassingMirror>().InitPostion();
			_gameManager.GetModule<DrassingMirror>().ResetRotation();
			ObjectManager.GetInstance().GetPlayer().PlayAnimation("Idle");
		}

		public bool CheckPlay()
		{
			// Passed into LevelInfoEvent as the check for whether a stage may be played.
			if (RemainTimes > 0 && !showEffect)
				return true;
			return false;
		}

		void OnLevelPass(LevelPassInfo obj)
		{
			// Only remote level passes count. The pass handler unsubscribes itself, so one pass is
			// reported until OnShow subscribes again.
			if (obj.PlayLevelType != LevelLoader.LevelType.Remote)
				return;
			
			LevelManager.GetInstance().LevelPassEvent -= OnLevelPass;
			
			// With no clicked item there is no level id to report, so nothing is sent.
			if (curItem)
			{
				nextStage = true;
				NetManager.GetInstance().SendCmdRequest(new DailyStageCompleteMessage()
				{
					gameLevelId = curItem.GetRemoteLevelInfo().id
				});
			}
		}
		
		void OnLevelFail(LevelFailInfo obj)
		{
			// Out of tries after a failure: start and revive handling stops, the refill alert gets
			// a share button, and the level pauses until OnGetTimes resumes and quits it.
			if (RemainTimes <= 0)
			{
				LevelManager.GetInstance().LevelStartEvent -= OnLevelStartEvent;
				LevelManager.GetInstance().LevelAfterReviveEvent -= OnLevelStartEvent;
				Alert.ShowWithKey("daily_stage_refill", AlertShowType.Return, null, OnGetTimes, AlertStyle.Default)
					.SetReturnButton("common_share");
				LevelManager.GetInstance().PauseLevel();
			}
		}

		void RequsetDailyStage()
		{
			// The reply arrives through dailyStageListResp and is handled by OnRecvDailyStage.
			NetManager.GetInstance().SendCmdRequest(new DailyStageListMessage());
		}

		void OnClose()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
			// All level subscriptions are dropped so the hidden panel no longer reacts to levels.
			curStage = null;
			LevelManager.GetInstance().LevelPassEvent -= OnLevelPass;
			LevelManager.GetInstance().LevelFailEvent -= OnLevelFail;
			LevelManager.GetInstance().LevelPlayQuitEvent -= OnLevelPlayQuitEvent;
			LevelManager.GetInstance().LevelStartEvent -= OnLevelStartEvent;
			LevelManager.GetInstance().LevelAfterReviveEvent -= OnLevelStartEvent;
			LevelManager.GetInstance().LevelPlayInitedEvent -= OnLevelPlayInitedEvent;
			Hide();
		}

		void OnLevelPlayQuitEvent()
		{
			// One-shot: leaving a level brings back the start panel and this panel.
			LevelManager.GetInstance().LevelPlayQuitEvent -= OnLevelPlayQuitEvent;
			_panelController.ShowPanel<StartGamePanel>();
			Show();
		}
		
		void OnLevelPlayInitedEvent()
		{
			// One-shot: once the level is initialised, both panels hide.
			LevelManager.GetInstance().LevelPlayInitedEvent -= OnLevelPlayInitedEvent;
			_panelController.HidePanel<StartGamePanel>();
			Hide();
		}
		
		void OnLevelStartEvent()
		{
			// With tries left the server is asked to spend one; its reply goes to
			// OnRecvDailyStageStart.
			if (RemainTimes > 0)
				NetManager.GetInstance().SendCmdRequest(new DailyStageStartMessage());
			else
			{
				LevelManager.GetInstance().LevelStartEvent -= OnLevelStartEvent;
				LevelManager.GetInstance().LevelAfterReviveEvent -= OnLevelStartEvent;
				Alert.ShowWithKey("daily_stage_refill", AlertShowType.Return, null, OnGetTimes, AlertStyle.Default)
					.SetReturnButton("common_share");
				LevelManager.GetInstance().PauseLevel();
			}
		}

		void ClearItems()
		{
			// Removes every child except the two templates, including the trailing blank spacer,
			// then empties the list.
			foreach (Transform tf in itemRoot)
			{
				if (tf != item0.transform && tf != item1.transform)
					Destroy(tf.gameObject);
			}
			items.Clear();
		}
		
		void OnRecvDailyStageStart(DailyStageStartCallbackMessage msg)
		{
			// A negative time shows as 0. showCostHp is set only for non-negative times, and the
			// cost animation plays on the next rebuild.
			RemainTimes = Mathf.Max(msg.time, 0);
			UpdateRemainTimes();
			if (msg.time >= 0)
				showCostHp = true;
		}
		
		void OnRecvDailyStageComplete(DailyStageCompleteCallbackMessage msg)
		{
			finishStages = msg.passGameLevelId;
			// Progress is finished over total, e.g. 3 of 12 gives 0.25.
			_uiEventCenter.DispatchEvent(new DailyStageProgressEvent("DailyStage_ProgressEvent", this.finishStages.Count * 1f / dailyStageListResp.receiveMessage.datas.Count));
			awardBtns[0].GetComponentInChildren<UText>(true).SetTerm("daily_stage_level_left", new[] {"LEVEL", (dailyStageListResp.receiveMessage.datas.Count - msg.passGameLevelId.Count).ToString()});

		}
		
		void OnRecvDailyStageOver(GetDailyStageOverCallbackMessage msg)
		{
			finishStages = msg.passGameLevelId;
			_uiEventCenter.DispatchEvent(new DailyStageProgressEvent("DailyStage_ProgressEvent", this.finishStages.Count * 1f / dailyStageListResp.receiveMessage.datas.Count));
			awardBtns[0].GetComponentInChildren<UText>(true).SetTerm("daily_stage_level_left", new[] {"LEVEL", (dailyStageListResp.receiveMessage.datas.Count - msg.passGameLevelId.Count).ToString()});
		}

		void OnRecvDailyStage(GetDailyStageCallbackMessage msg)
		{
			_uiEventCenter.DispatchEvent(new DailyStageProgressEvent("DailyStage_ProgressEvent", msg.passGameLevelId.Count * 1f / msg.datas.Count));
			ClearItems();
			
			for (int i = 0; i < awardBtns.Count; i++)
			{
				awardBtns[i].gameObject.SetActive(i == msg.receive);
			}
			finishStages = msg.passGameLevelId;
			awardBtns[0].GetComponentInChildren<UText>(true).SetTerm("daily_stage_level_left", new[] {"LEVEL", (msg.datas.Count - msg.passGameLevelId.Count).ToString()});
			
			RemainTimes = msg.GetRemainTimes();
			rewardCoin.text = msg.money.ToString();
			rewardCoin.transform.parent.gameObject.SetActive(msg.money > 0);
			
			hpText.text = msg.GetRemainTimes().ToString();

			// Example with four stages and the first two finished: the last finished index is 1;
			// without nextStage start becomes 2, the first unfinished stage; with nextStage it
			// stays 1 so PlayEffect can move to 2. No finished stages gives -1, clamped to 0, and
			// all four finished gives 4, clamped to 3.
			start = msg.datas.FindLastIndex(e => finishStages.Contains(e.id));
			start = (nextStage ? start : (start + 1));
			start = Mathf.Max(0, start);
			start = Mathf.Min(msg.datas.Count - 1, start);

			// One extra iteration adds a blank 654x630 RectTransform after the last stage as
			// trailing space in the track.
			for (int i = 0; i < msg.datas.Count + 1; i++)
			{
				if (i < msg.datas.Count)
				{
					var data = msg.datas[i];
					// Odd and even stages alternate between the two templates.
					DailyStageItem newItem = Instantiate(i % 2 == 0 ? item0 : item1, itemRoot, false);
					data.status = 0;
					newItem.name = data.id.ToString();
					newItem.SetData(data);
					newItem.SetHp(msg.GetRemainTimes());
					// State 0 for every stage at or before start or already finished, state 1 for
					// the rest.
					newItem.SetState(start >= i || finishStages.Contains(data.id) ? 0 : 1);
					
					newItem.finishGo.SetActive(finishStages.Contains(data.id));
					newItem.avatarGo.SetActive(start == i);
					newItem.gameObject.SetActive(true);
					newItem.OnClick = OnClickItem;
					items.Add(newItem);
					// Only the current stage pulses, and only if it is not finished.
					newItem.normalGo.GetComponent<UITweenerScale>().enabled = start == i && !finishStages.Contains(data.id);
				}
				else
				{
					GameObject go = new GameObject("Empty");
					RectTransform tf = go.AddComponent<RectTransform>();
					tf.SetParent(itemRoot, false);
					tf.sizeDelta = new Vector2(654, 630);
				}
			}
			
			scroller.enabled = false;
			var pos = itemRoot.anchoredPosition;
			// Each stage shifts the track 290 units left, e.g. start 3 gives x = -870; the scroll
			// rect is off during the write and on again after.
			pos.x = -290 * start;
			itemRoot.anchoredPosition = pos;
			scroller.enabled = true;

			if (nextStage)
			{
				// Cleared before ShowEffect so later rebuilds use the normal start.
				nextStage = false;
				ShowEffect();	
			}

			if (showCostHp)
			{
				showCostHp = false;
				ShowCostEffect();
			}

		}

		void OnClickItem(DailyStageItem item)
		{
			if (showEffect)
				return;
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			// Stored before play so the rebuild after the start reply can count the spent tries.
			lastHp = Mathf.Max(RemainTimes, 0);
			curItem = item;
			if (RemainTimes > 0)
			{
				GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(
					new LevelInfoEvent(item, CheckPlay));
			}
			else
			{
				Alert.ShowWithKey("daily_stage_refill", AlertShowType.Return, null, OnGetTimes, AlertStyle.Default)
					.SetReturnButton("common_share");
			}
		}
		
		void OnGetTimes(AlertCloseType type)
		{
			// When a level is loaded, as when the refill alert came from a failure or start, it is
			// resumed and quit before the cancel check, so either button leaves it.
			if (LevelManager.GetInstance().CurrentTrick != null)
			{
				LevelManager.GetInstance().ResumeLevel();
				LevelManager.GetInstance().QuitLevel();	
			}
			if (type == AlertCloseType.Cancel)
				return;
			Debug.Log("获取尝试次数！！！");
			// Asks for a share; the reward comes back through OnShareReward, which refills the
			// tries.
			_uiEventCenter.DispatchEvent(new ShareEvent("ShareEvent.ShowEvent", new ShareEventData{Type = (int)ShareEventScene.DailyStage}));
			if (gameObject.activeSelf)
				StartCoroutine(OpenMirror());
		}

		void UpdateRemainTimes()
		{
			var hp = RemainTimes.ToString();
			hpText.text = hp;
		}
		
		void ShowCostEffect()
		{
			// StopCoroutine by name only stops coroutines started by name, so both use the string
			// form, and a repeat call restarts rather than stacks.
			StopCoroutine("PlayCostEffect");
			StartCoroutine("PlayCostEffect");
		}
		
		IEnumerator PlayCostEffect()
		{
			yield return new WaitForSeconds(0.6f);
			// E.g. 3 tries before and 2 now gives one icon; if tries went up, count is zero or
			// less and nothing plays.
			int count = lastHp - RemainTimes;
			for (int i = 0; i < count; i++)
			{
				// Each copy starts at startPos, moves down 100 while fading to 0.4 over 0.5 s, is
				// destroyed when the move ends, and copies spawn 0.3 s apart.
				RectTransform tf = Instantiate(costTf, costTf.parent, true);
				tf.DOKill(false);
				tf.GetComponent<CanvasGroup>().DOKill(false);
				tf.gameObject.SetActive(true);
				tf.localPosition = startPos;
				tf.GetComponent<CanvasGroup>().alpha = 1;
				tf.DOLocalMoveY(-100, 0.5f).OnComplete(() => Destroy(tf.gameObject));
				tf.GetComponent<CanvasGroup>().DOFade(0.4f, 0.5f);
				yield return new WaitForSeconds(0.3f);
			}
		}
		
		public void ShowEffect()
		{
			showEffect = true;
			StopCoroutine("PlayEffect");
			StartCoroutine("PlayEffect");
		}
		
		IEnumerator PlayEffect()
		{
			scroller.enabled = false;
			yield return new WaitForSeconds(0.6f);
			var player = ObjectManager.GetInstance().GetPlayer();
			// When start is already the last item there is nothing to move to, so the avatar idles
			// and scrolling is restored.
			if (start + 1 >= items.Count)
			{
				player.PlayAnimation("Idle");
				showEffect = false;
				scroller.enabled = true;
				yield break;
			}
			player.PlayAnimation("Running");
			avatar.SetActive(true);
			scroller.enabled = false;
			var oldLevel = items[start];
			var newLevel = items[start + 1];
			var scale = newLevel.normalGo.GetComponent<UITweenerScale>();
			scale.enabled = false;
			scale = oldLevel.normalGo.GetComponent<UITweenerScale>();
			scale.enabled = false;
			oldLevel.avatarGo.SetActive(false);
			// The moving avatar starts at the old stage's marker; both markers are hidden while it
			// travels.
			avatar.transform.position = oldLevel.avatarGo.transform.position;
			newLevel.SetState(0);
			newLevel.avatarGo.SetActive(false);
			float t = 0.8f;
			// Incremented before the tweens so the target x and the completion callback use the
			// new index.
			start++;
			avatar.transform.DOMoveY(newLevel.avatarGo.transform.position.y, t);
			// Over 0.8 s the avatar moves to the new stage's height while the track slides one
			// step left; on completion the position is set exactly, the new stage pulses if
			// unfinished, and clicks are allowed again.
			itemRoot.DOLocalMoveX(-290 * start, t)
				.SetAutoKill().OnComplete(() =>
				{
					player.PlayAnimation("Idle");
					newLevel.SetState(0);
					scale = newLevel.normalGo.GetComponent<UITweenerScale>();
					scale.enabled = !finishStages.Contains(newLevel.GetData().id);
					oldLevel.avatarGo.SetActive(false);
					scroller.enabled = false;
					var pos = itemRoot.localPosition;
					pos.x = -290 * start;
					itemRoot.localPosition = pos;
					scroller.enabled = true;
					avatar.SetActive(false);
					showEffect = false;
				});
		}
	}
}
