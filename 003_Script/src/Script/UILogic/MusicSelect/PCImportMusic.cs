/*
 * Imports one user-chosen mp3 or wav file into the custom audio store. OnSelect opens a file
 * dialog, and StartImport checks the file count and asks for a name through nameView. DoImport
 * then shows a spinner, checks the file, registers CheckComplete on fixed update and runs
 * HandleFile. DoHandleFile reads the bytes and saves them with a new AudioSavedInfo. CheckComplete
 * polls the shared _importComplete flag, hides the spinner, shows the result and raises
 * AudioUpdatedEvent with the saved name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using I2.Loc;
using Script.Events;
using Script.Manager.GameAudio;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Script.UILogic.Component;
using UgcCore.TimerCore;
using UgcCore.Utils;
using Timer = UgcCore.TimerCore.Timer;
using UgcCore.Enums;
using Script.WindowsInteractive;

namespace Script.UILogic.MusicSelect
{
	public class PCImportMusic : MonoBehaviour
	{
		public Button CloseBtn;
		public Button SelectBtn;
		public RectTransform DragArea;
		public MusicNameView nameView;

		/// <summary>
		/// The maximum size in MB: 10 × 1024 × 1024 = 10,485,760 bytes.
		/// </summary>
		private int maxMusicSizeMB = 10;
		private string _tempPath;
		private string _converterPath;
		private string _importMusic;
		private bool _importComplete;
		private int _importedCount;

		public event Action<string> AudioUpdatedEvent;

		private void Awake()
		{
			this.CloseBtn.onClick.AddListener(this.OnClose);
			this.SelectBtn.onClick.AddListener(this.OnSelect);
			_tempPath = Application.temporaryCachePath;
			nameView.Hide();
		}

		private void OnClose()
		{
			this.gameObject.SetActive(false);
		}

		private void StartImport(List<string> fileList)
		{
			// More than one file is rejected before the empty case is checked.
			if (fileList.Count > 1)
			{
				Alert.ShowWithKey("music_select_drop_count_limit");
				return;
			}

			if (fileList.Count == 0)
			{
				Alert.ShowWithKey("music_select_no_music_file");
				return;
			}

			// The name box starts with the file's own name; the user may change it before import.
			string name = Path.GetFileNameWithoutExtension(fileList[0]);
			nameView.Show(name, (str) =>
			{
				DoImport(fileList, str);
			});
		}
		
		private void DoImport(List<string> fileList , string name)
		{
			PromptRotation.Show();
			_importedCount = 0;
			_importComplete = false;
			// The chosen name keeps the source extension, so "track.wav" renamed "Intro" is saved
			// as "Intro.wav".
			_importMusic = name + Path.GetExtension(fileList[0]);

			if (!File.Exists(fileList[0]))
			{
				Alert.ShowWithKey("music_select_does_not_exist");
				OnFailed();
				return;
			}

			// The test is strictly greater, so a file of exactly the limit is accepted.
			if (new FileInfo(fileList[0]).Length > maxMusicSizeMB * 1024 * 1024)
			{
				Alert.ShowWithKey("music_select_too_large");
				OnFailed();
				return;
			}

			// Registered before HandleFile, so the flag HandleFile sets is picked up on the next
			// fixed update.
			Timer.AddFixedUpdateEvent(CheckComplete);

			HandleFile(fileList[0]);
		}

		private void CheckComplete(float obj)
		{
			if (!_importComplete)
				return;
			// The flag is reset and the handler removed, so each import reports only once.
			_importComplete = false;
			Timer.RemoveFixedUpdateEvent(CheckComplete);
			PromptRotation.Hide();
			if (_importedCount != 0)
			{
				OnClose();
				Alert.ShowWithKey("music_select_import_success", AlertShowType.Return);
			}
			else
			{
				Alert.ShowWithKey("music_select_import_fail", AlertShowType.Return);
			}
			
			// Raised after success and after failure alike, carrying the name chosen for the
			// import.
			AudioUpdatedEvent?.Invoke(_importMusic);
			_importMusic = null;
		}

		/// <summary>
		/// A null or empty path still completes the import, with a count of 0, so the failure alert
		/// shows.
		/// </summary>
		private void HandleFile(object obj)
		{
			string path = obj as string;
			if (string.IsNullOrEmpty(path))
			{
				_importedCount = 0;
				_importComplete = true;
				return;
			}

			if (DoHandleFile(path))
			{
				_importedCount++;
			}

			_importComplete = true;
		}

		private void HandleFileList(object fileList)
		{
			var files = fileList as List<string>;
			if (files == null)
			{
				_importedCount = 0;
				_importComplete = true;
				return;
			}

			foreach (string file in files)
			{
				if (DoHandleFile(file))
				{
					_importedCount++;
				}
			}

			_importComplete = true;
		}

		/// <summary>
		/// Ends an import without a result alert or AudioUpdatedEvent; callers show their own alert
		/// first.
		/// </summary>
		private void OnFailed()
		{
			_importComplete = false;
			Timer.RemoveFixedUpdateEvent(CheckComplete);
			PromptRotation.Hide();
		}

		private bool DoHandleFile(string fullPath)
		{
			if (!File.Exists(fullPath))
			{
				Alert.ShowWithKey("music_select_does_not_exist");
				OnFailed();
				return false;
			}

			if (new FileInfo(fullPath).Length > maxMusicSizeMB * 1024 * 1024)
			{
				Alert.ShowWithKey("music_select_too_large");
				OnFailed();
				return false;
			}

			string extend = Path.GetExtension(fullPath).ToLower();

			try
			{
				byte[] buffer = File.ReadAllBytes(fullPath);

				AudioSavedInfo info = new AudioSavedInfo();
				info.AudioFileType = AudioFileInfoType.Custom;
				info.Md5 = fullPath.GetMD5HashFromFile();
				info.Name = _importMusic;
				// The id is the negation of a CRC32 of the info's key.
				info.AudioResourceId = -CRC32.GetCRC32(info.GetKey());
				
				return AudioManager.GetInstance().SaveAudio(info, buffer);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Each time the panel opens again it starts at the select step, with the name box hidden.
		/// </summary>
		private void OnEnable()
		{
			nameView.Hide();
		}

		private void OnDisable()
		{
		}

		private string GetMusicTranslation()
		{
			return LocalizationManager.GetTranslation("system_music_file");
		}
		
		private void OnSelect()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
			OpenFileName ofn = new OpenFileName();
			ofn.structSize = System.Runtime.InteropServices.Marshal.SizeOf(ofn);
			// The filter holds the display text and the pattern, separated by a null character.
			ofn.filter = GetMusicTranslation() + "(*.mp3*.wav)\0*.mp3;*.wav";
			// Buffers of 256 and 64 characters take the chosen path and title, with their lengths
			// passed as the maximums.
			ofn.file = new string(new char[256]);
			ofn.maxFile = ofn.file.Length;
			ofn.fileTitle = new string(new char[64]);
			ofn.maxFileTitle = ofn.fileTitle.Length;
			ofn.initialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
			ofn.title = GetMusicTranslation();
			ofn.defExt = "MP3";
			ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;
			OpenFileDlg.OpenFileSelectDialog(ofn, file => StartImport(new List<string> { file.file }));
		}
	}
}
