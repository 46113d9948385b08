/*
 * Fetches notice messages from a configured URL and hands them to the caller's callbacks.
 * Constructing a NetNotice does all the work. If the network manager reports no network, the
 * constructor returns without storing anything. Otherwise it stores the input and callbacks and
 * starts the Post coroutine on the given MonoBehaviour or ICoroutineExecutor. Post sends the input
 * as JSON, deserializes the reply into NoticeMessageCallBack, reports through error and result,
 * then clears both callbacks.
 */
using System;
using System.Collections;
using DG.Tweening;
using Script.Manager.Net;
using Newtonsoft.Json;
using UgcCore.Interfaces;
using UnityEngine;
using UnityEngine.Networking;

namespace Notice
{
    public class NoticeInput
    {
        /// <summary>
        /// Stored as an int, so the serialized POST body carries the enum's numeric value.
        /// </summary>
        public int language;
        /// <summary>
        /// Besides being serialized, this number is appended to NoticeUrl to form the request URL;
        /// for example, type 2 requests NoticeUrl + "2".
        /// </summary>
        public int type;

        public NoticeInput(NoticeLanuage language, NoticeType type)
        {
            this.language = (int) language;
            this.type = (int) type;
        }
    }

    ///新的数据类型
    public class NoticeMessageCallBack
    {
        /// <summary>
        /// Filled from the reply's "datas" array; Json.NET matches the JSON property name to this
        /// field.
        /// </summary>
        public System.Collections.Generic.List<NoticeMessage> datas;
    }

    public class NoticeMessage
    {
        public int id;
        public string title;
        public string content;
        public int language;
        public int type;
        public int sort;
    }

    public class NetNotice
    {
        private NoticeInput noticeInput;
        /// <summary>
        /// Evaluated when each instance is created, before the constructor body runs, so it is read
        /// even when the network check then returns early.
        /// </summary>
        public readonly string NoticeUrl = Script.Manager.Config.GameConfigData.GetNoticeUrl();
        private Action<NoticeMessageCallBack> result;
        private Action<string> error;

        public NetNotice(NoticeInput input, MonoBehaviour monoBehaviour, Action<NoticeMessageCallBack> result = null,
            Action<string> error = null)
        {
            // With no network the coroutine never starts, so neither result nor error is ever
            // invoked.
            if (!NetManager.GetInstance().IsNetWorkAvailable())
                return;
            this.noticeInput = input;
            this.result = result;
            this.error = error;
            monoBehaviour.StartCoroutine(Post(input));
        }
        
        public NetNotice(NoticeInput input, ICoroutineExecutor monoBehaviour, Action<NoticeMessageCallBack> result = null,
            Action<string> error = null)
        {
            if (!NetManager.GetInstance().IsNetWorkAvailable())
                return;
            this.noticeInput = input;
            this.result = result;
            this.error = error;
            monoBehaviour.StartCoroutine(Post(input));
        }

        /// <summary>
        /// Requests NoticeUrl plus the stored input's type with no body, and handles the reply the
        /// same way Post does.
        /// </summary>
        IEnumerator Get()
        {
            var download = UnityWebRequest.Get(NoticeUrl + noticeInput.type);
            yield return download.SendWebRequest();
            if (download.isHttpError || download.isNetworkError)
            {
                error?.Invoke(download.error);
            }
            else
            {
                NoticeMessageCallBack callback = null;
                try
                {
                    callback = JsonConvert.DeserializeObject<NoticeMessageCallBack>(download.downloadHandler.text);
                    if (callback == null)
                    {
                        error?.Invoke("callback is null");
                    }
                }
                catch (Exception e)
                {
                    error?.Invoke(e.ToString());
                }

                result?.Invoke(callback);
            }

            result = null;
            error = null;
        }
        IEnumerator Post(NoticeInput noticeInput)
        {
            // The body is the serialized input, for example {"language":1,"type":2}, with fields
            // in declaration order.
            var download = UnityWebRequest.Post(NoticeUrl + noticeInput.type, JsonConvert.SerializeObject(noticeInput));
            yield return download.SendWebRequest();
            if (download.isHttpError || download.isNetworkError)
            {
                error?.Invoke(download.error);
            }
            else
            {
                NoticeMessageCallBack callback = null;
                try
                {
                    callback = JsonConvert.DeserializeObject<NoticeMessageCallBack>(download.downloadHandler.text);
                    // On a null result, error is reported and result still runs with null, so a
                    // result handler must accept null.
                    if (callback == null)
                    {
                        error?.Invoke("callback is null");
                    }
                }
                catch (Exception e)
                {
                    error?.Invoke(e.ToString());
                }

                // This also runs after a deserialization exception, passing null; callers see
                // error first, then result.
                result?.Invoke(callback);
            }

            // Drops the references to the caller's delegates once the request has finished.
            result = null;
            error = null;
        }
    }
}
