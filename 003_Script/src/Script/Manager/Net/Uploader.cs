/*
 * Posts a multipart form to Url using the WWW class in a coroutine, and reports progress, error
 * text or the returned bytes through events. The form always starts with parentId=1, then the
 * string Fields, then each DataFields entry whose bytes are non-null, sent under its key with
 * Item1 as the file name. Upload ignores calls while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UgcCore.DataCore;
using UnityEngine;

namespace Script.Manager.Net
{
    public class Uploader
    {
        public event Action<byte[]> UploadCompleteEvent;
        public event Action<float> UploadProgressEvent;
        public event Action<string> UploadErrorEvent;


        public string Url;

        private UgcCore.Interfaces.ICoroutineExecutor _coroutineExecutor;
        private bool _isStarted;
        private WWW _request;

        /// <summary>
        /// Body returned by the server; set only on success.
        /// </summary>
        public byte[] ReturnData;

        public object[] ParamsObject;
        public Dictionary<string, string> Fields;
        public Dictionary<string, UTuple<string, byte[]>> DataFields;

        public Uploader(string url, Dictionary<string, UTuple<string, byte[]>> dataFields,
                        UgcCore.Interfaces.ICoroutineExecutor coroutineExecutor, params object[] paramsObject){
            this.Url = url;
            this.DataFields = dataFields;
            _coroutineExecutor = coroutineExecutor;
            ParamsObject = paramsObject;
        }

        public void Upload(){
            if (_isStarted){
                return;
            }

            _isStarted = true;
            _coroutineExecutor.StartCoroutine(UploadFile());
        }

        private IEnumerator UploadFile(){
            WWWForm wwwForm = new WWWForm();
            {
                wwwForm.AddField("parentId", 1);
            }
            if (Fields != null){
                foreach (var field in Fields){
                    wwwForm.AddField(field.Key, field.Value);
                }
            }

            if (DataFields != null){
                foreach (var uploadData in DataFields){
                    if (uploadData.Value.Item2 != null){
                        wwwForm.AddBinaryData(uploadData.Key, uploadData.Value.Item2, uploadData.Value.Item1);
                    }
                }
            }

            _request = new WWW(Url, wwwForm);
            UgcCore.TimerCore.Timer.AddFixedUpdateEvent(OnCheckProgress);
            yield return _request;
            // An error string takes priority over isDone. After either event is raised, Clear
            // drops all subscribers, so handlers attached for this upload are not called by a
            // later one.
            if (!string.IsNullOrEmpty(_request.error)){
                if (UploadErrorEvent != null){
                    UploadErrorEvent(_request.error);
                    Clear();
                }
            }
            else if (_request.isDone){
                ReturnData = _request.bytes;
                if (UploadCompleteEvent != null){
                    UploadCompleteEvent(ReturnData);
                    Clear();
                }
            }

            // Resetting the flag and the progress hook lets the same instance upload again; Fields
            // and DataFields are kept for that.
            _isStarted = false;
            UgcCore.TimerCore.Timer.RemoveFixedUpdateEvent(OnCheckProgress);
        }

        private void Clear(){
            UploadCompleteEvent = null;
            UploadErrorEvent = null;
            UploadProgressEvent = null;
        }

        /// <summary>
        /// Reports the request's uploadProgress, not the timer's argument.
        /// </summary>
        private void OnCheckProgress(float progress){
            if (UploadProgressEvent != null){
                UploadProgressEvent(_request.uploadProgress);
            }
        }
    }
}
