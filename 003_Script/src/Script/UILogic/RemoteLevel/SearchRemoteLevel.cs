/*
 * Search tab for remote levels with two views: a form (SearchGo) and a results view (SearchViewGo)
 * backed by SearchListPanel. Four toggles pick the search type. A text search or a difficulty
 * button switches to the results view and calls SearchListPanel.Search, and the close button
 * returns to the form. OnActive resets the type, plays a click, requests hot tags and shows the
 * tab, while ShowSearch and CloseSearch notify listeners.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Module;
using Script.UI.RemoteLevel;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.RemoteLevel
{
    public class SearchRemoteLevel : MonoBehaviour
    {
        public GameObject SearchLevelGo;
        public GameObject SearchGo;
        public GameObject SearchViewGo;

        public SearchList SearchListPanel;
        public Toggle[] Toggles;

        public InputField SearchInput;
        public LevelDifficultyItem DifficultyItem;
        public Transform DifficultyGrid;

        /// <summary>
        /// Difficulty buttons keyed by difficulty 1 to 7, created once and then reused.
        /// </summary>
        Dictionary<int, LevelDifficultyItem> m_LevelDifficultyItemDict = new Dictionary<int, LevelDifficultyItem>();

        public Button SearchBtn;

        public Button ViewCloseBtn;
        public InputField ViewSearchInput;
        public Button ViewSearchBtn;

        public event Action ShowSearch;
        public event Action CloseSearch;

        /// <summary>
        /// Search type passed to SearchListPanel.Search. The toggles set it, and OnActive resets it
        /// to 0.
        /// </summary>
        private int type = 0;

        void Start()
        {
            // Expects at least four toggles, bound in this order to the level, tag, player and
            // music handlers.
            Toggles[0].onValueChanged.AddListener(OnLevel);
            Toggles[1].onValueChanged.AddListener(OnTag);
            Toggles[2].onValueChanged.AddListener(OnPlayer);
            Toggles[3].onValueChanged.AddListener(OnMusic);

            SearchBtn.onClick.AddListener(OnSearch);
            ViewCloseBtn.onClick.AddListener(OnClose);
            ViewSearchBtn.onClick.AddListener(OnViewSearch);
            SetDifficultys();
        }

        private void SetDifficultys()
        {
            DifficultyItem.Hide();
            foreach (var pair in m_LevelDifficultyItemDict)
            {
                pair.Value.Hide();
            }

            // Creates or reuses one button for each difficulty from 1 through 7. The template
            // DifficultyItem itself stays hidden.
            for (int i = 1; i < 8; i++)
            {
                LevelDifficultyItem tagItem = null;
                m_LevelDifficultyItemDict.TryGetValue(i, out tagItem);
                if (tagItem == null)
                {
                    tagItem = GameObject.Instantiate(DifficultyItem);
                    tagItem.transform.SetParent(DifficultyGrid, false);
                    m_LevelDifficultyItemDict.Add(i, tagItem);
                }
                tagItem.SetDifficulty(i);
                tagItem.OnDifficultyClick += OnDifficultyClick;
                tagItem.Show();
            }
        }

        /// <summary>
        /// A difficulty click ignores the typed text and the current type, and searches by
        /// DIFFICULTY with the numeric difficulty value.
        /// </summary>
        private void OnDifficultyClick(LevelDifficulty difficulty)
        {
            SearchGo.SetActive(false);
            SearchViewGo.SetActive(true);
            var level = (int)difficulty;
            SearchListPanel.Search(RemoteLevelType.DIFFICULTY, level.ToString());
        }

        /// <summary>
        /// Only the toggle that turns on sets type, so the toggle turning off in the same group
        /// does not overwrite it.
        /// </summary>
        private void OnLevel(bool isOn)
        {
            if (isOn)
            {
                this.type = 0;
            }
        }

        private void OnTag(bool isOn)
        {
            if (isOn)
            {
                this.type = RemoteLevelType.TAG;
            }
        }

        private void OnPlayer(bool isOn)
        {
            if (isOn)
            {
                this.type = 5;
            }
        }

        private void OnMusic(bool isOn)
        {
            if (isOn)
            {
                this.type = 0;
            }
        }

        /// <summary>
        /// Empty input does nothing. Otherwise the query is copied into the results view's own
        /// input, so OnViewSearch can rerun or refine it there.
        /// </summary>
        private void OnSearch()
        {
            if (!string.IsNullOrEmpty(SearchInput.text))
            {
                SearchGo.SetActive(false);
                SearchViewGo.SetActive(true);
                ViewSearchInput.text = SearchInput.text;
                SearchListPanel.Search(type, SearchInput.text);
            }
        }

        private void OnViewSearch()
        {
            if (!string.IsNullOrEmpty(ViewSearchInput.text))
            {
                SearchListPanel.Search(type, ViewSearchInput.text);
            }
        }

        private void OnClose()
        {
            SearchGo.SetActive(true);
            SearchViewGo.SetActive(false);
        }

        /// <summary>
        /// Turning on selects the first toggle and resets type to 0 before showing, so each visit
        /// starts with the first search type.
        /// </summary>
        public void OnActive(bool isOn)
        {
            if (isOn)
            {
                for (int i = 0; i < Toggles.Length; i++)
                {
                    Toggles[i].isOn = (i == 0);
                }
                type = 0;
                AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);

                NetManager.GetInstance().SendCmdRequest(new GetHotTagMessage());

                Show();
            }
            else
            {
                Hide();
            }
        }

        public void Show()
        {
            // RemoteLevelList's Awake hides this tab; it shows again here, so its Start binds the controls.
            gameObject.SetActive(true);
            SearchLevelGo.SetActive(true);
            SearchGo.SetActive(true);
            SearchViewGo.SetActive(false);

            ShowSearch?.Invoke();
        }

        /// <summary>
        /// Hiding only deactivates SearchLevelGo and leaves this object active. It also resets to
        /// the form view for the next show.
        /// </summary>
        public void Hide()
        {
            SearchLevelGo.SetActive(false);
            SearchGo.SetActive(true);
            SearchViewGo.SetActive(false);
            CloseSearch?.Invoke();
        }

    }

}
