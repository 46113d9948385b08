/*
 * Extends the remote list with a search box: pressing the button or finishing an edit in the input
 * raises SearchEvent with the entered text, and each item keeps its own audio type.
 */
using System;
using Newtonsoft.Json;
using Script.Manager.GameAudio;
using Script.UILogic.MusicSelect;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.MusicSelect
{
    public class PCSearchList : PCRemoteList
    {
        public Button searchBtn;
        public InputField searchInput;
        public event Action<string> SearchEvent;
        protected override void Awake()
        {
            base.Awake();
            searchInput.text = string.Empty;

            searchBtn.onClick.AddListener(OnSearchBtn);
            searchInput.onEndEdit.AddListener(OnSearch);
        }
        void OnSearch(string arg0)
        {
            OnSearchBtn();
        }

        /// <summary>
        /// Empty input raises no event, so clearing the box does not start a search.
        /// </summary>
        void OnSearchBtn()
        {
            if(string.IsNullOrEmpty(searchInput.text))
            {
                return;
            }
            SearchEvent?.Invoke(searchInput.text);
        }

        /// <summary>
        /// Unlike the selected list, the type comes from each item's data.
        /// </summary>
        protected override AudioFileInfoType FileType(MusicItemBase item)
        {
            return item.Data.AudioType;
        }
    }
}
