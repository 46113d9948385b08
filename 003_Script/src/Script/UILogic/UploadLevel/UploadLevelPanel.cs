/*
 * Panel that uploads a local level with a name, a description and up to three tags.
 * OpenUploadLevelPanel loads the local LevelInfo by id, shows the panel, registers the hot-tag
 * reply handler and requests up to ten recommended tags. Upload requires the user agreement, then
 * uploads the music and saves the returned resource id. Only after that does it upload the level.
 * The progress bar covers the music in its first half and the level in its second. On success the
 * remote id is saved, a success panel appears and a changed name triggers a rename.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using I2.Loc;
using UgcCore.EventCore;
using Script.Events;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Level.LevelLoader;
using Script.Manager.Net;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Tips;
using Script.UILogic.Component;
using Script.Module.KeywordFilter;
using UnityEngine.Events;
using Util;
using Util.UI;
using Script.Manager.GameAudio;
using Script.Config.ConfigData;
using Script.Manager.Config;

namespace Script.UILogic.UploadLevel
{
	public class UploadLevelPanel:CommonPanel
	{
		public Button CloseBtn;
		public InputField LevelName;
		public InputField LevelDesc;
		public LevelTagItem RecommendTagItem;
		public Transform RecommendTagGrid;
		public LevelTagItem MyTagItem;
		public Transform MyTagGrid;
		public InputField LevelTag;
		public Button TagAddBtn;
		public Button UploadBtn;
		public Button AgreeBtn;
		public Scrollbar scrollbar;
		public GameObject objLoadingPanel;
		public GameObject objSuccessPanel;
		public Button btnSuccessPanelConfrim;
		public Text txtLevelID;

		/// <summary>
		/// Edited in place: the name, description, audio resource id and remote id are written to
		/// it and saved through LevelManager.
		/// </summary>
		private LevelInfo _levelInfo;
		/// <summary>
		/// True when the last edited name differs from the name at show time. It is read only after
		/// a successful level upload, to rename the local level to strNewName.
		/// </summary>
		private bool isChange;
		private string strOldName;
		private string strNewName;
		private int intCurrentInputCount;
		private int intLimitMaxInput = 16;
		private NetResponseHandler<RemoteLevelHotTagCallbackMessage> m_RemoteLevelHotTagResponse;
		/// <summary>
		/// Tags chosen by the user, at most three. SetMyTag joins them into TagText, which is sent
		/// with the level upload.
		/// </summary>
		private List<string> TagTextList = new List<string>();
		private string TagText=string.Empty;

		/// <summary>
		/// Tag items keyed by slot index and reused across refreshes. New ones are instantiated
		/// only for slots not yet present.
		/// </summary>
		Dictionary<int, LevelTagItem> m_RecommendTagItemDic = new Dictionary<int, LevelTagItem>();
		Dictionary<int, LevelTagItem> m_MyTagItemDic = new Dictionary<int, LevelTagItem>();

		public UploadValidatePanel ValidatePanel;

		protected override void OnInited()
		{
			base.OnInited();
			_uiEventCenter.AddEventListener(UploadLevelPanelEvent.OpenUploadLevelPanel, OnOpen);
			CloseBtn.onClick.AddListener(OnClose);
			LevelName.onEndEdit.AddListener(OnEndEdit);
			LevelName.onValidateInput = new InputField.OnValidateInput(new InputLimitTool(LevelName, intLimitMaxInput).OnValidateInput);
			TagAddBtn.onClick.AddListener(OnTagAdd);
			UploadBtn.onClick.AddListener(CheckProtocol);
			btnSuccessPanelConfrim.onClick.AddListener(SuccessPanelConfirm);
			ClosePanle();
            AgreeBtn.onClick.AddListener(() => { _panelController.ShowPanel<UserAgreementPanel>(); });

			ValidatePanel.Hide();
			ValidatePanel.ReturnEvent += OnReturn;
			LevelManager.GetInstance().LevelValidateEvent += OnUploadValidate;
        }

        private void OnReturn()
        {
			Hide();
		}

        /// <summary>
        /// Only results that cannot be uploaded open the validate panel, whose Return button hides
        /// this panel through OnReturn.
        /// </summary>
        private void OnUploadValidate(LevelValidateResult obj)
        {
			if (obj.CanUpload)
				return;

			ValidatePanel.Show(obj);
        }

        private void OnOpen(CoreEvent obj)
		{
			// _levelInfo must be set before Show, because OnShow copies its name into the field
			// and records it as the old name.
			_levelInfo = LevelManager.GetInstance().GetLevelHandlerByType(LevelType.Local).GetLevelInfo((obj as UploadLevelPanelEvent).LevelId);
			Show();
			// The hot-tag handler is created only when none exists, so the reply to
			// SendHotTagMessage is caught once per registration.
			AddListener();
			SendHotTagMessage();
			LevelTag.text = "";
			LevelDesc.text = "";
			TagTextList.Clear();
			SetMyTag(TagTextList);

		}



		private void OnClose()
		{
			Hide();
			RemoveListener();

		}

		private void AddListener()
		{
			if (m_RemoteLevelHotTagResponse == null)
			{
				m_RemoteLevelHotTagResponse = new NetResponseHandler<RemoteLevelHotTagCallbackMessage>(CmdId.RemoteLevelHotTag);
				m_RemoteLevelHotTagResponse.OnSuccessEvent += OnRemoteLevelHotTagCallback;
			}
		}

		private void RemoveListener()
		{
			if (m_RemoteLevelHotTagResponse != null)
			{
				m_RemoteLevelHotTagResponse.OnSuccessEvent -= OnRemoteLevelHotTagCallback;
				NetManager.GetInstance().RemoveHandler(CmdId.RemoteLevelHotTag);
				m_RemoteLevelHotTagResponse = null;

			}
		}

		private void OnRemoteLevelHotTagCallback(RemoteLevelHotTagCallbackMessage data)
		{
			SetRecommendTag(data.labelStr);
		}


		private void OnEndEdit(string arg)
		{
			// Re-entering the original name sets isChange false, so no rename happens after
			// upload.
			if (arg == strOldName)
			{
				isChange = false;
				return;
			}
			strNewName = arg;
			isChange = true;
		}

		private void OnTagAdd()
		{
			if (!string.IsNullOrEmpty(LevelTag.text))
			{
				AddHotTagItem(LevelTag.text);
			}
		}

		private void AddHotTagItem(string text)
		{
			// A tag is added only while fewer than three are chosen. The input is cleared before
			// the word check, whether the tag is accepted or not. Empty text and duplicates are
			// ignored.
			if (TagTextList.Count >= 3)
				return;

			LevelTag.text = "";
			// ContainsRestrictedWord returns true when the text contains a restricted word, so the
			// negation is the accepted path.
			if (!RestrictWordFilterModule.ContainsRestrictedWord(text))
			{
				if (!string.IsNullOrEmpty(text) && !TagTextList.Contains(text))
				{
					TagTextList.Add(text);
				}
				if (TagTextList.Count >= 4)
				{
					TagTextList.RemoveAt(0);
				}
				SetMyTag(TagTextList);
			}
			else
			{
				ProcessErrorString("该名称含有敏感词汇");
				return;
            }
		}

		private void RemoveHotTagItem(string text)
		{
			TagTextList.Remove(text);
			// Destroys the first item whose label matches, then redraws the remaining labels from
			// TagTextList.
			for (int i = 0; i < m_MyTagItemDic.Count; i++)
			{
				if (m_MyTagItemDic[i].Text.text == text)
				{
					GameObject.Destroy(m_MyTagItemDic[i].gameObject);
					m_MyTagItemDic.Remove(i);
					break;
				}
			}
			SetMyTag(TagTextList);

		}

		private void SendHotTagMessage()
		{
			GetHotTagMessage message = new GetHotTagMessage();
            NetManager.GetInstance().SendCmdRequest(message);
		}

		private void CheckProtocol()
		{
            // Uploads at once if the agreement is already accepted. Otherwise OnUpload becomes the
            // agreement panel's accept action, so accepting continues the upload.
            if (UIEventDispatcher.GetInstance().GetPanel<UserAgreementPanel>().GetIsAgree())
            {
				OnUpload();
				return;
            }
			UIEventDispatcher.GetInstance().GetPanel<UserAgreementPanel>().agreeAction = OnUpload;
			_panelController.ShowPanel<UserAgreementPanel>();
        }

		private void OnUpload()
		{
			// A blank name after trimming stops the upload silently. An empty description is
			// stored as empty text.
			string name = LevelName.text.Trim();
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			_levelInfo.Name = name;
			if (!string.IsNullOrEmpty(LevelDesc.text))
			{
				_levelInfo.Desc = LevelDesc.text;
			}
			else
			{
				_levelInfo.Desc = "";
			}

			// Music goes first. The level itself is uploaded from MusicComplete only after the
			// audio resource id is saved.
			OnUpMusic();
			objLoadingPanel.SetActive(true);
		}

		private void SuccessPanelConfirm()
		{
			objSuccessPanel.SetActive(false);
			Hide();
		}

		protected override void OnShow()
		{
			base.OnShow();

			LevelName.text = _levelInfo.Name;
			strOldName = _levelInfo.Name;
			ClosePanle();

			isChange = false;
			scrollbar.size = 0;
			ValidatePanel.Hide();
			transform.SetAsLastSibling();
		}

		private void ClosePanle()
		{
			objLoadingPanel.SetActive(false);
			objSuccessPanel.SetActive(false);
		}

		private void OnUploadLevelInfo()
		{
			LevelManager.GetInstance().UploadLevel(_levelInfo, TagText, LevelInfoProgress, LevelnfoComplete, LevelInfoError);
		}


		private void LevelInfoError(string obj)
		{
			Error(obj);
		}

		private void LevelnfoComplete(byte[] obj)
		{
			// Parses the reply JSON. A non-zero errCode shows its translated message and leaves
			// the success panel hidden. Otherwise gameId becomes the remote id.
			JToken jToken = (JsonConvert.DeserializeObject(Encoding.UTF8.GetString(obj)) as JToken);
			int errCode = int.Parse(jToken["errCode"].ToString());
			if (errCode != 0)
			{
				ProcessErrorString(NetError.GetTranslateErrorMessage(errCode));
				return;
			}
			txtLevelID.text = LocalizationManager.GetTranslation("common_level") + "ID:  " + jToken["gameId"];
			_levelInfo.RemoteId = jToken["gameId"].ToString();

			LevelManager.GetInstance().SaveInfo(_levelInfo);
			objSuccessPanel.SetActive(true);
			objLoadingPanel.SetActive(false);
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.UPLOADSUCESSFUL);
			// The rename runs only after a successful upload and SaveInfo.
			if (isChange)
			{
				LevelManager.GetInstance().RenameLevel(_levelInfo.Id, strNewName, LevelMode.None);
			}
		}
		private void LevelInfoProgress(float progress)
		{
			// The level upload fills the second half of the bar, so progress 0.4 gives 0.5 + 0.2 =
			// 0.7.
			scrollbar.size = 0.5f + progress * 0.5f;
		}

		private void OnUpMusic()
		{
			LevelManager.GetInstance().UploadMusic(_levelInfo, MusicPrcogress, MusicComplete, MusicError);
		}

		private void MusicError(string obj)
		{
			Error(obj);
		}

		private void MusicComplete(byte[] infos)
		{
			string jsonStr = Encoding.UTF8.GetString(infos);
			// Any failure reading the reply, such as a missing resId or a non-JSON body, shows the
			// raw reply and stops before the level upload.
			try
			{
				JToken jToken = (JsonConvert.DeserializeObject(jsonStr) as JToken);
				int errCode = int.Parse(jToken["errCode"].ToString());
				if (errCode != 0)
				{
					ProcessErrorString(NetError.GetTranslateErrorMessage(errCode));
					return;
				}

				long resId = long.Parse(jToken["resId"].ToString());
				_levelInfo.AudioSavedInfoData.AudioResourceId = resId;



			}
			catch (Exception)
			{
				ProcessErrorString("上传音乐失败:" + jsonStr);
				return;
			}
			LevelManager.GetInstance().SaveInfo(_levelInfo);

			OnUploadLevelInfo();
		}

		private void MusicPrcogress(float progress)
		{
			// The music upload fills the first half of the bar, so progress 0.6 gives a size of
			// 0.3.
			scrollbar.size = progress * 0.5f;
		}

		public void Error(string info)
		{
			string message = LocalizationManager.GetTranslation("upload_fail");
			ProcessErrorString(message + ":" + info);
		}

		/// <summary>
		/// Failures end here: the alert is shown and the loading overlay hidden, and the panel
		/// stays open for another try.
		/// </summary>
		private void ProcessErrorString(string errString)
		{
			Alert.Show(errString, AlertShowType.Return, null, AlertStyle.Default);
			objLoadingPanel.SetActive(false);
		}

		void SetRecommendTag(string text)
		{
			RecommendTagItem.Hide();
			foreach (KeyValuePair<int, LevelTagItem> leveltagitem in m_RecommendTagItemDic)
			{
				leveltagitem.Value.Hide();
			}

			string[] texts = UtilString.GetHotTagTexts(text);
			// At most ten recommended tags are shown. Slots beyond the returned count stay hidden
			// from the reset above.
			int length = texts.Length >= 10 ? 10 : texts.Length;

			for (int i = 0; i < length; i++)
			{
				LevelTagItem recommendTagItem = null;

				m_RecommendTagItemDic.TryGetValue(i, out recommendTagItem);

				if (recommendTagItem == null)
				{
					recommendTagItem = GameObject.Instantiate(RecommendTagItem);
					recommendTagItem.transform.SetParent(RecommendTagGrid, false);
					m_RecommendTagItemDic.Add(i, recommendTagItem);

				}

				recommendTagItem.SetTag(LevelTagType.Three, texts[i]);
				recommendTagItem.OnTagClick += OnTagClick;
				recommendTagItem.Show();

			}
		}

		void OnTagClick(LevelTagType type, string text)
		{
			LevelTag.text = text;
		}

		void OnRemoveClick(string text)
		{
			RemoveHotTagItem(text);
		}

		void SetMyTag(List<string> tagTexts)
		{
			// Rebuilds TagText from scratch: tags a, b and c give "a,b,c", and no tags give an
			// empty string.
			TagText = string.Empty;
			MyTagItem.Hide();
			foreach (KeyValuePair<int, LevelTagItem> leveltagitem in m_MyTagItemDic)
			{
				leveltagitem.Value.Hide();
			}

			int length = tagTexts.Count >= 3 ? 3 : tagTexts.Count;

			for (int i = 0; i < length; i++)
			{
				LevelTagItem myTagItem = null;

				m_MyTagItemDic.TryGetValue(i, out myTagItem);

				if (myTagItem == null)
				{
					myTagItem = GameObject.Instantiate(MyTagItem);
					myTagItem.transform.SetParent(MyTagGrid, false);

					// The remove handler is attached only when an item is created, because items
					// are reused for the same slot.
					myTagItem.OnRemoveClick += OnRemoveClick;
					m_MyTagItemDic.Add(i, myTagItem);

				}

				myTagItem.SetTag(LevelTagType.Three, tagTexts[i]);
				myTagItem.Show();

				if (i == 0)
				{
					TagText = string.Format("{0}", tagTexts[i]);
                }
                else
                {
					TagText = string.Format("{0},{1}", TagText, tagTexts[i]);
				}	
			}
		}

	}





}
