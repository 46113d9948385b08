/*
 * Reports client analytics to a data-analysis server in two ways. Startup stages and main-panel
 * clicks become AnalysisMsg objects, which Send stamps with device data and posts as JSON, waiting
 * for the reply. Level create, edit, delete and download outcomes go through SendDataAnalysis as
 * GET query strings run in a coroutine. The constructor publishes the singleton and, on mobile,
 * logs the app start at once. Init must run after GameManager and its modules exist, because it
 * caches the account module and subscribes to level, UI and quit events; SetLoader feeds a mobile
 * loader's download and unpack events into the same startup log.
 */
using Newtonsoft.Json;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.Loading;
using Script.Module.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Script.DataAnalysis
{
	public class DataAnalysisCenter
	{
		/// <summary>
		/// Assigned in the constructor, so it is null until an instance has been created and refers
		/// to the latest one afterwards.
		/// </summary>
		public static DataAnalysisCenter Instance { get; private set; }
		private GameManager _gameManager;
		private AccountModule _accountModule;

		private const string startupOperId = "log_startup";
		private int downLoadResProgress = 0;
		public DataAnalysisCenter()
		{
			Instance = this;

			// Sent before Init has cached any fields; Send reaches the session through GameManager
			// directly, and accId stays at 0.
			if (Application.isMobilePlatform)
			{
				OnAppStart();
			}
		}
		public void Init()
		{
			_gameManager = GameManager.GetInstance();
			_accountModule = _gameManager.GetModule<AccountModule>();

			UgcCore.UICore.UIEventCenter eventCenter = _gameManager.GetApplication().AppUiCanvas.GetUiEventCenter();
			LevelManager.GetInstance().LevelDeleteEvent += OnDelLevel;
			LevelManager.GetInstance().LevelEditInitedEvent += OnLevelEdit;
			LevelManager.GetInstance().LevelCreatedEvent += OnLevelCreate;
			LevelManager.GetInstance().DownloadRemoteLevelSuccessEvent += OnDownloadRemoteLevel;
			LevelManager.GetInstance().DownloadRemoteLevelFailedEvent += OnDownloadRemoteLevelFailed;

			if (Application.isMobilePlatform)
			{
				// Removing before adding keeps a single subscription if Init runs more than once.
				GameManager.GetInstance().GetApplication().ApplicationQuitEvent -= OnAppExit;
				GameManager.GetInstance().GetApplication().ApplicationQuitEvent += OnAppExit;

				_gameManager.GetModule<UIModule>().AllUIInitedEvent -= OnAllUIInitedEvent;
				_gameManager.GetModule<UIModule>().AllUIInitedEvent += OnAllUIInitedEvent;
			}
			eventCenter.AddEventListener(StartGamePanelEvent.StartGamePanelButtonClick, OnMainPanelClick);
		}

		private void OnMainPanelClick(UgcCore.EventCore.CoreEvent obj)
		{
			var @event = obj as StartGamePanelEvent;
			if (@event == null) { return; }

			int logStep = -1;
			int buttonIndex = (int)@event.ClickedButton;
			// Only buttons 0 to 6 are logged, and the step sent equals the button's enum value.
			if (buttonIndex >= 0 && buttonIndex <= 6)
			{
				logStep = buttonIndex;
			}

			if (logStep >= 0)
			{
				// Clicks are logged only for an account index above 0, and only once per account
				// and button: account 42 pressing button 3 checks the PlayerPrefs key
				// MainPanelClick_42_3.
				if (_accountModule.GetIndex() > 0)
				{
					if (PlayerPrefs.GetInt($"MainPanelClick_{_accountModule.GetIndex()}_{logStep}", 0) <= 0)
					{
						// The flag is written only when Send succeeds, so a failed post is tried
						// again on the next click of that button.
						if (SendMainPanelClick(logStep))
						{
							PlayerPrefs.SetInt($"MainPanelClick_{_accountModule.GetIndex()}_{logStep}", 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Posts a log_main_click record for the current account; the click handler uses the
		/// returned result to decide whether to mark the step as done.
		/// </summary>
		public bool SendMainPanelClick(int step)
		{
			AnalysisMsg msg = new AnalysisMsg();
			msg.operId = "log_main_click";
			msg.step = step;
			msg.accId = _accountModule.GetIndex();
			return Send(msg);
		}

		private void OnAllUIInitedEvent()
		{
			OnGameStart();
		}

		/// <summary>
		/// Only a MobileResourceLoader is wired and other loaders are ignored; each handler is
		/// removed before it is added, so repeated calls leave one subscription apiece.
		/// </summary>
		public void SetLoader(LoadingManagerBase load)
		{
			if (!(load is MobileResourceLoader mobileLoader))
			{
				return;
			}

			mobileLoader.DownloadResPackageEvent -= OnDownLoadResStart;
			mobileLoader.DownloadResPackageCompleteEvent -= OnDownLoadResComplete;
			mobileLoader.UnpackCompleteEvent -= OnUnpackComplete;

			mobileLoader.DownloadResPackageEvent += OnDownLoadResStart;
			mobileLoader.DownloadResPackageCompleteEvent += OnDownLoadResComplete;
			mobileLoader.UnpackCompleteEvent += OnUnpackComplete;

		}

		private void OnRequestResPackageStart()
		{
		}

		private void OnRequestResPackageInfoComplete(ResPackageInfo obj)
		{
		}

		private void OnRequestResPackageInfoError()
		{
		}

		private void OnDownloadRemoteLevelFailed(string id)
		{
			SendDataAnalysis("downgamefail", id);
		}

		private void OnDownloadRemoteLevel(string id)
		{
			SendDataAnalysis("downgamesuccess", id);
		}

		/// <summary>
		/// The create type is not sent; every creation is logged with game id "0".
		/// </summary>
		private void OnLevelCreate(LevelCreateType levelCreateType)
		{
			SendDataAnalysis("creategame", "0");
		}

		/// <summary>
		/// Uses id "0" when the current level has no remote id.
		/// </summary>
		private void OnLevelEdit()
		{
			string id = LevelManager.GetInstance().GetCurrentLevelInfo().RemoteId;
			if (string.IsNullOrEmpty(id))
			{
				id = "0";
			}
			SendDataAnalysis("editgame", id);
		}

		private void OnDelLevel(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				id = "0";
			}
			SendDataAnalysis("delgame", id);
		}

		private void OnAppStart()
		{
			AnalysisMsg msg = new AnalysisMsg();
			msg.operId = startupOperId;
			msg.step = AnalysisType.Startup;
			Send(msg);
		}

		private void OnAppExit()
		{
		}

		public void OnShowDownLoadRes()
		{
			AnalysisMsg msg = new AnalysisMsg();
			msg.operId = startupOperId;
			msg.step = AnalysisType.ResDownLoadShow;
			Send(msg);
		}
		private void OnDownLoadResStart()
		{
			AnalysisMsg msg = new AnalysisMsg();
			msg.operId = startupOperId;
			msg.step = AnalysisType.ResDownLoadStart;
			Send(msg);
		}

		private void OnDownLoadResComplete()
		{
			AnalysisMsg msg = new AnalysisMsg();
			msg.operId = startupOperId;
			msg.step = AnalysisType.ResDownLoadComplete;
			Send(msg);
		}

		private void OnDownLoadResError()
		{
		}

		private void OnUnpackComplete()
		{
			AnalysisMsg msg = new AnalysisMsg();
			msg.operId = startupOperId;
			msg.step = AnalysisType.ResUnpackComplete;
			Send(msg);
		}

		private void OnGameStart()
		{
			AnalysisMsg msg = new AnalysisMsg();
			msg.operId = startupOperId;
			msg.step = AnalysisType.GameInited;
			Send(msg);
		}

		private void OnDownLoadResProgress(float progress)
		{
			downLoadResProgress = Mathf.CeilToInt(progress * 100);
		}

		/// <summary>
		/// An empty gameId is replaced by the current level id. The query follows a jsessionid path
		/// parameter, for example
		/// /game/printout;jsessionid=S?accId=42&amp;oper=delgame&amp;gameId=7, and GameConfigData
		/// turns it into the full server URL.
		/// </summary>
		private void SendDataAnalysis(string operation,string gameId = "")
		{
			if (string.IsNullOrEmpty(gameId))
			{
				gameId = LevelManager.GetInstance().GetCurrentLevelId();
			}
						
			string api = "/game/printout;jsessionid=" + _gameManager.GetModule<AccountModule>().GetJSession();
			string args = $"?accId={_accountModule.GetIndex()}&oper={operation}&gameId={gameId}";
			string url = GameConfigData.GetDataAnalysisServer(api + args);

			// Runs on the application's coroutine executor, so the caller returns before the
			// request finishes.
			_gameManager.GetApplication().GetCoroutineExecutor().StartCoroutine(StartRequest(url));
		}

		/// <summary>
		/// Fills in the platform, device, local timestamp and seconds since startup, overwrites
		/// gameId with "app", serializes msg with Json.NET and POSTs it. The call blocks until the
		/// server answers or the 1000 ms timeout elapses. Any exception, including a timeout or an
		/// HTTP error status thrown by GetResponse, is logged and turned into false; true means a
		/// successful response came back.
		/// </summary>
		private bool Send(AnalysisMsg msg)
		{
			string url;
			try
			{
				url = GameConfigData.GetDataAnalysisServer("log/inPutLog;jsessionid=" + GameManager.GetInstance().GetModule<AccountModule>()?.GetJSession());

				DeviceInfo deviceInfo = AccountModule.GetDeviceInformation();
				msg.gameId = "app";
				msg.mac = "platform:" + deviceInfo.platform + " " + deviceInfo.information;
				msg.platform = deviceInfo.platform;
				msg.device = deviceInfo.device;
				msg.deviceId = deviceInfo.deviceId;
				msg.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				msg.runtime = Time.realtimeSinceStartup;
				string dataContent = JsonConvert.SerializeObject(msg);
				Debug.LogWarning($"Send Analysis >>> {dataContent}");
				byte[] bs = Encoding.Default.GetBytes(dataContent);
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = "POST";
				request.ContentType = "application/json";
				request.UserAgent = null;
				// Must match the number of bytes written below, so it is taken from the encoded
				// bytes and not from the string length.
				request.ContentLength = bs.Length;
				request.Timeout = 1000;
				var Resultstream = request.GetRequestStream();
				Resultstream.Write(bs, 0, bs.Length);
				Resultstream.Flush();
				Resultstream.Close();
				// .NET sends a request once its response is asked for.
				request.GetResponse().Close();
				return true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("Send Analysis >>> Error: " + e);
			}
			return false;
		}
		/// <summary>
		/// Yields until the GET completes; the response is not inspected.
		/// </summary>
		private IEnumerator StartRequest(string url)
		{
			UnityWebRequest request = UnityWebRequest.Get(url);
			yield return request.SendWebRequest();
		}
	}

	/// <summary>
	/// Step codes 0 to 5 sent with the log_startup operation, one for each reported startup stage.
	/// </summary>
	public class AnalysisType
	{
		public const int Startup = 0;
		public const int ResDownLoadShow = 1;
		public const int ResDownLoadStart = 2;
		public const int ResDownLoadComplete = 3;
		public const int ResUnpackComplete = 4;
		public const int GameInited = 5;
	}

	/// <summary>
	/// JSON body posted by Send. Fields marked to ignore null and default values are left out when
	/// unset, so an accId of 0, as in startup logs, does not appear in the JSON at all.
	/// </summary>
	public class AnalysisMsg
	{
		public string gameId = "app";
		public string operId;
		public string type = "test";
		public int step;
		public string time;
		public float runtime;
		public string mac;
		public string platform;
		public string device;
		public string deviceId;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long accId;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string field1;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string field2;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string field3;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string field4;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string field5;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string field6;
	}
}
