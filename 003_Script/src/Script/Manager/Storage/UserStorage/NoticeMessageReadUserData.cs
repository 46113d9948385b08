/*
 * Remembers which notice messages were read by saving their title and content; a message counts as
 * read when any saved entry matches both strings exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Notice;

namespace Script.Manager.Storage.UserStorage
{
    public class NoticeMessageReadUserData : UserStorageData
    {
        public List<NoticeMessageSaveData> noticeMessages = new List<NoticeMessageSaveData>();
        public bool CheckRead(NoticeMessage message)
        {
            return noticeMessages.Any(data => String.Equals(data.title, message.title) && String.Equals(data.content, message.content));
        }

        public void Add(NoticeMessage noticeMessage)
        {
            // There is no duplicate check, so re-adding a read message stores another entry.
            noticeMessages.Add(new NoticeMessageSaveData(noticeMessage));
        }
    }
    [Serializable]
    public class NoticeMessageSaveData
    {
        public string title;
        public string content;

        public NoticeMessageSaveData(NoticeMessage noticeMessage)
        {
            title = noticeMessage.title;
            content = noticeMessage.content;
        }

        /// <summary>
        /// The parameterless constructor lets deserializers create an empty entry.
        /// </summary>
        public NoticeMessageSaveData()
        {
        }
    }
}
