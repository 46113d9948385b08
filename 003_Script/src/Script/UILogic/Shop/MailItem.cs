/*
 * Data classes for a mail and its rewards, plus MailItem, one list entry. SetData stores the mail,
 * shows its title, and shows the new flag except for text mails with status 1. It also subscribes
 * to the entry's Toggle. Toggling on highlights the title, shows the icon and raises ToggleEvent
 * with the mail. Toggling off restores white text and hides the icon without raising the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class MailRewardData
    {
        public int Num;
        public int Id;
        public MailRewardDataType Type;
    }

    public class MailData
    {
        public long Id;
        public string Title;
        public string Content;
        public long LeftTime;
        public long CreateTime;
        public int Status;
        public MailType MailTypes;

        public List<MailRewardData> RewardDataList;
    }


    public class MailItem : MonoBehaviour
    {
        public Text Title;
        public MailData Data;
        public Image NewFlagImg;
        public Image MailIconImg;

        public event Action<MailData> ToggleEvent;
        
        // Start is called before the first frame update
        void Start()
        {
        }

        public void HideNewFlag()
        {
            // Lets the owner clear the new flag, for example after the mail is opened.
            NewFlagImg.gameObject.SetActive(false);
        }

        public void SetData(MailData mailData)
        {
            Data = mailData;
            Title.text = Data.Title;
            // The flag is shown by default and cleared only in the case below.
            NewFlagImg.gameObject.SetActive(true);
            if (mailData.MailTypes == MailType.TextMail && mailData.Status==1)//阅读状态，文本邮件
            {
                NewFlagImg.gameObject.SetActive(false);
            }

            GetComponent<Toggle>().onValueChanged.AddListener(OnToggle);
        }

        private void OnToggle(bool arg0)
        {
            MailIconImg.gameObject.SetActive(arg0);
            if (arg0)
            {
                // Highlight colour with RGB (255, 216, 122) scaled into 0–1.
                Title.color = new Color(1, 216 / 255f, 122 / 255f, 1);
            }
            else
            {
                Title.color = new Color(1, 1, 1, 1);
            }

            // The event is raised only on selection, never on deselection.
            if (arg0)
            {
                ToggleEvent?.Invoke(Data);
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
