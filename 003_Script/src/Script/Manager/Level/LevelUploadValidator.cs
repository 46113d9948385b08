/*
 * Checks whether a level may be uploaded. A background thread records the level's serialized size
 * and the total size of its local image folder, and sets whether the package fits within MAX_SIZE.
 * A fixed-step poll on the main thread waits for the completion flag, unhooks itself and hands the
 * result to the callback. Calling Validate again reuses the same result object.
 */
using System;
using System.IO;
using System.Threading;
using Script.Manager.Level.LevelLoader;
using UgcCore.ObjectCore;
using UgcCore.TimerCore;
using UnityEngine;
using Application = UnityEngine.Application;
using Object = System.Object;
using Timer = UgcCore.TimerCore.Timer;

namespace Script.Manager.Level
{
    public class LevelValidateResult
    {
        public long PackageSize;
        public long ImageSize;
        public bool CanUpload;
    }
    
    public class LevelUploadValidator
    {
        /// <summary>
        /// 5242880 bytes is 5 × 1024 × 1024. Only the package size is compared with it; the image
        /// size is reported but not checked.
        /// </summary>
        public const int MAX_SIZE = 5242880;
        private LevelInfo _levelInfo;
        private LevelValidateResult _result;
        private byte[] _levelBytes;
        private Action<LevelValidateResult> _validateFunction;
        private bool _isComplete;

        public LevelUploadValidator(LevelInfo levelInfo, byte[] levelData)
        {
            _levelInfo = levelInfo;
            _levelBytes = levelData;
            _result = new LevelValidateResult();
        }
        
        public void Validate(Action<LevelValidateResult> validateFunction)
        {
            _validateFunction = validateFunction;
            StartCheck();
        }

        private void StartCheck()
        {
            _isComplete = false;
            // The poll is registered before the thread starts, so it is already waiting when the
            // worker finishes.
            Timer.AddFixedUpdateEvent(OnCheckComplete);
            Thread thread = new Thread(ValidateFunc);
            thread.Start();
        }

        /// <summary>
        /// Called each fixed step. It returns until the worker sets _isComplete, then unhooks
        /// itself so the callback runs once per Validate.
        /// </summary>
        private void OnCheckComplete(float obj)
        {
            if (!_isComplete)
            {
                return;
            }
            
            Timer.RemoveFixedUpdateEvent(OnCheckComplete);
            _validateFunction?.Invoke(_result);
        }

        /// <summary>
        /// Runs on the worker thread. _isComplete is set last, after every result field has been
        /// written.
        /// </summary>
        private void ValidateFunc()
        {
            _result.ImageSize = GetImageSize();
            _result.PackageSize = _levelBytes.Length;
            // For example, 6,000,000 bytes exceeds 5,242,880, so CanUpload is false.
            _result.CanUpload = _result.PackageSize <= MAX_SIZE;
            _isComplete = true;
        }

        private long GetImageSize()
        {
            // Measures the image folder of the local copy of the level with this id; a missing
            // folder counts as 0 bytes.
            LevelSourceHandler handler = new LevelSourceHandler(LevelType.Local, _levelInfo.Id);
            string imageFolder = handler.GetImageDirectoryPath();
            if (!Directory.Exists(imageFolder))
            {
                return 0;
            }

            return GetImageSize(imageFolder);
        }

        /// <summary>
        /// Adds the lengths of the files in this folder, then recurses into each subfolder, so
        /// nested images count too.
        /// </summary>
        private long GetImageSize(string path)
        {
            long alllength = 0;
            DirectoryInfo folder = new DirectoryInfo(path);
            DirectoryInfo[] subs = folder.GetDirectories();
            FileInfo[] files = folder.GetFiles();
            foreach (FileInfo fi in files)
            {
                alllength += fi.Length;
            }

            foreach (DirectoryInfo sub in subs)
            {
                alllength += GetImageSize(sub.FullName);
            }

            return alllength;
        }
    }
}
