/*
 * Drives the music selection window, which has five tabs: internal, imported, search, remote and
 * favorites. Each tab is a list component whose play, confirm, favorite, delete and search events
 * all lead into this panel. Internal tracks load once on init and imported tracks on every show.
 * Remote and favorite data arrive through RemoteMusicModule callbacks, which fill the cached
 * playerListInfo, searchListInfo and favoriteListInfo before rebuilding the views. Only one item
 * plays at a time, tracked in _currentItem, and confirming a track saves it to the current level
 * and hides the panel.
 */
namespace Script.UILogic.MusicSelect
{
    using Net;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using Script.UILogic.Common;
    using System.Collections.Generic;
    using Script.Events;
    using UgcCore.EventCore;
    using I2.Loc;
    using Script.Manager.GameAudio;
    using Script.Manager.Level;
    using Script.Module;
    using Script.Module.Account;
    using Script.Config;
    using UgcCore.TimerCore;
    using Script.Manager;
    using Script.Net;
    using UgcCore.Utils;
    using UgcCore.Enums;
    using ConfigData = Script.Config.ConfigData;

    public class MusicSelectPanel : CommonPanel
    {
        public PCSelectedList SelectedList;
        public PCSearchList SearchList;
        public PCRemoteList PlayerList;
        public PCFavoriteList FavoriteList;
        public LocalMusicList LocalList;
        public Toggle SelectedToggle;
        public Toggle LocalToggle;
        public Toggle SearchToggle;
        public Toggle PlayerToggle;
        public Toggle FavoriteToggle;
        public GameObject tips;
        public Button CloseBtn;
        public Button DirectEditBtn;
        /// <summary>
        /// OnPlayMusic replaces this and OnDeleteLocal clears it; StopMusic stops it but leaves it
        /// set.
        /// </summary>
        private MusicItemBase _currentItem;
        public Button linkBtn;
	    /// <summary>
	    /// Set when creating an empty level opened the panel. It shows DirectEditBtn and is cleared
	    /// again by OnResetMusic.
	    /// </summary>
	    private bool isCreate;
	    /// <summary>
	    /// Stays null until a search returns data, which is how OnShow knows to request the initial
	    /// remote list.
	    /// </summary>
	    private List<AudioSavedInfo> playerListInfo = null;
	    private List<AudioSavedInfo> searchListInfo = new List<AudioSavedInfo>();
	    /// <summary>
	    /// Stays null until a favorites response with data arrives. While it is null, each OnShow
	    /// requests favorites again instead of rebuilding from the cache.
	    /// </summary>
	    private List<AudioSavedInfo> favoriteListInfo = null;

	    protected override void OnInited()
	    {
		    base.OnInited();
	        
	        LevelManager.GetInstance().LevelCreatedEvent += this.OnCreateShow;

		    // All five toggles share one handler, which ignores the bool and re-reads every
		    // toggle's state.
		    this.SelectedToggle.onValueChanged.AddListener(this.OnSelected);
		    this.LocalToggle.onValueChanged.AddListener(this.OnSelected);
		    this.SearchToggle.onValueChanged.AddListener(this.OnSelected);
		    this.PlayerToggle.onValueChanged.AddListener(this.OnSelected);
		    this.FavoriteToggle.onValueChanged.AddListener(this.OnSelected);
		    this.SelectedToggle.isOn = true;
		    CloseBtn.onClick.AddListener(OnReturnClick);
		    // Both buttons leave through OnReturnClick, so the music reset and hide are the same
		    // either way.
		    DirectEditBtn.onClick.AddListener(OnReturnClick);

		    SelectedList.MusicPlayEvent += this.OnPlayMusic;
		    SelectedList.MusicConfirmEvent += this.OnConfirmMusic;
		    SelectedList.MusicFavoriteEvent += this.OnFavoriteMusic;
		    SelectedList.OnInited();

		    SearchList.MusicPlayEvent += this.OnPlayMusic;
		    SearchList.MusicConfirmEvent += this.OnConfirmMusic;
		    SearchList.MusicFavoriteEvent += this.OnFavoriteMusic;
		    SearchList.SearchEvent += this.OnSearchMusic;
		    SearchList.OnInited();

		    PlayerList.MusicPlayEvent += this.OnPlayMusic;
		    PlayerList.MusicConfirmEvent += this.OnConfirmMusic;
		    PlayerList.MusicFavoriteEvent += this.OnFavoriteMusic;
		    PlayerList.OnInited();

		    FavoriteList.MusicPlayEvent += this.OnPlayMusic;
		    FavoriteList.MusicConfirmEvent += this.OnConfirmMusic;
		    FavoriteList.MusicFavoriteEvent += this.OnFavoriteMusic;
		    FavoriteList.OnInited();


		    LocalList.MusicPlayEvent += this.OnPlayMusic;
		    LocalList.MusicConfirmEvent += this.OnConfirmMusic;
		    LocalList.MusicDeleteEvent += this.OnDeleteLocal;
		    // These two events bind to different OnSelectLocalMusic overloads, chosen by each
		    // event's delegate type.
		    LocalList.MusicUpdatedEvent += this.OnSelectLocalMusic;
		    LocalList.SelectLocalMusicEvent += this.OnSelectLocalMusic;
		    LocalList.OnInited();

		    this.UpdateList();

		    // Internal tracks are read only here, once; imported tracks are reloaded in OnShow.
		    this.ParseAudioList();

		    _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += this.OnLoginSuccess;
		    this.linkBtn.onClick.AddListener(this.OnLink);

		    this.HideTips();

		    // playerListInfo, searchListInfo and favoriteListInfo are filled only in these
		    // callbacks.
		    this._gameManager.GetModule<RemoteMusicModule>().OnSearchSuccess += this.OnSearchSuccess;
		    this._gameManager.GetModule<RemoteMusicModule>().OnFavoriteListSuccess += this.OnFavoriteListSuccess;

		    this._gameManager.GetModule<RemoteMusicModule>().OnAddFavoriteSuccess += this.OnAddFavoriteSuccess;
		    this._gameManager.GetModule<RemoteMusicModule>().OnRemoveFavoriteSuccess += this.OnRemoveFavoriteSuccess;
	    }

	    /// <summary>
	    /// Mirrors a confirmed favorite into the cache and the favorites view. A positive resId is
	    /// looked up in the remote, then search caches; any other id is treated as an internal
	    /// track from AudioManager. isAdd is true only when the id was not yet cached, so a
	    /// repeated success adds no second cache entry.
	    /// </summary>
	    private void OnAddFavoriteSuccess(FavoriteCallbackMessage msg)
	    {
		    _uiEventCenter.DispatchEvent(new MusicFavoriteEvent(msg.resId, true));

		    if (favoriteListInfo == null)
			    favoriteListInfo = new List<AudioSavedInfo>();

		    AudioSavedInfo info = favoriteListInfo.Find(e => (e.AudioResourceId == msg.resId));
		    bool isAdd = info == null;
		    if (msg.resId > 0)
		    {
			    if (info == null)
			    {
				    info = playerListInfo.Find(e => (e.AudioResourceId == msg.resId));
			    }

			    if (info == null)
			    {
				    info = searchListInfo.Find(e => (e.AudioResourceId == msg.resId));
			    }

			    info.favorite = 1;
			    if (isAdd)
			    {
				    favoriteListInfo.Add(info);
				    // The view can already hold an item for this id even when the cache did not;
				    // then only its flag is turned on.
				    var favoritItem = FavoriteList.GetItem(msg.resId);
				    if (favoritItem == null)
				    {
					    var musicItemData = ToMusicItemData(info, info.AudioFileType);
					    musicItemData.favorite = true;
					    FavoriteList.AddData(musicItemData);
				    }
				    else
				    {
					    favoritItem.SetFavorite(true);
				    }
			    }
			    FavoriteList.SetFavorite(msg.resId, true);
		    }
		    else
		    {
			    info = AudioManager.GetInstance().GetAudioInfo(AudioFileInfoType.Internal, msg.resId);
			    info.favorite = 1;
			    if (isAdd)
					favoriteListInfo.Add(info);

			    var item = FavoriteList.GetItem(msg.resId);
			    if (item == null)
			    {
				    var musicItemData = ToMusicItemData(info, info.AudioFileType);
				    musicItemData.favorite = true;
				    FavoriteList.AddData(musicItemData);
			    }
			    else
			    {
				    item.SetFavorite(true);
			    }
		    }
		    
	    }

	    /// <summary>
	    /// Drops the id from the cache and the favorites view; an id missing from either is skipped
	    /// there.
	    /// </summary>
	    private void OnRemoveFavoriteSuccess(FavoriteCallbackMessage msg)
	    {
		    _uiEventCenter.DispatchEvent(new MusicFavoriteEvent(msg.resId, false));
		    
		    if (favoriteListInfo != null)
		    {
			    int idx = favoriteListInfo.FindIndex(e => (e.AudioResourceId == msg.resId));
			    if (idx >= 0)
			    {
				    favoriteListInfo.RemoveAt(idx);
			    }
		    }

		    MusicItemBase item = FavoriteList.GetItem(msg.resId);
		    // Unity's object test, false for a destroyed item too; the item is hidden before it
		    // leaves the list.
		    if (item)
			    item.gameObject.SetActive(false);
		    FavoriteList.Remove(msg.resId);
	    }

	    /// <summary>
	    /// Merges a favorites page into favoriteListInfo and rebuilds the favorites view from the
	    /// whole cache. Ids above zero count as remote, others as internal, as in
	    /// OnAddFavoriteSuccess. A null or empty page returns before the cache is created, so
	    /// OnShow will ask again.
	    /// </summary>
	    private void OnFavoriteListSuccess(FavoriteMusicListCallbackMessage msg)
	    {
		    if (msg.datas == null || msg.datas.Count <= 0)
			    return;
		    if (favoriteListInfo == null)
			    favoriteListInfo = new List<AudioSavedInfo>();
		    foreach (var item in msg.datas)
		    {
			    AudioFileInfoType musicFileType = (item.id > 0 ? AudioFileInfoType.Remote : AudioFileInfoType.Internal);
			    item.favorite = 1;
			    _uiEventCenter.DispatchEvent(new MusicFavoriteEvent(item.id, item.favorite == 1));
			    // A track AudioManager already knows is reused; otherwise one is built from the
			    // response. Either way the remote fields are then copied over it.
			    AudioSavedInfo info = AudioManager.GetInstance().GetAudioInfo(musicFileType, item.id);
			    
			    if (info == null)
			    {
				    info = new AudioSavedInfo()
				    {
					    AudioResourceId = item.id,
					    AudioFileType = musicFileType,
					    Name = item.resourceName,
					    Length = item.duration,
					    Md5 = item.version,
					    accId = item.accId,
					    resourceUrl_1 = item.resourceUrl_1,
					    creator = item.creator,
					    favorite = item.favorite
				    };
			    }

			    info.accId = item.accId;
			    info.AudioResourceId = item.id;
			    info.resourceUrl_1 = item.resourceUrl_1;
			    info.creator = item.creator;
			    info.favorite = 1;
			    
				// Upsert by resource id: a repeated id replaces its entry instead of adding a
				// duplicate.
				int idx = favoriteListInfo.FindIndex(e => (e.AudioResourceId == item.id));
				if (idx >= 0)
				{
					favoriteListInfo[idx] = info;
				}
				else
				{
					favoriteListInfo.Add(info);
				}
				
		    }
		    // InitRemoteList's fallback type Remote is used only for infos whose own type is None.
		    InitRemoteList(favoriteListInfo, FavoriteList);
	    }

	    /// <summary>
	    /// Empties the cached results and the view before the query goes out; results come back
	    /// through OnSearchSuccess.
	    /// </summary>
	    private void OnSearchMusic(string str)
	    {
		    searchListInfo.Clear();
		    SearchList.Clear();
		    _gameManager.GetModule<RemoteMusicModule>().Search(0, 100, str);
	    }
	    
	    /// <summary>
	    /// Each response, from a typed search or the initial load in OnShow, is merged into
	    /// playerListInfo. searchListInfo only grows until OnSearchMusic clears it.
	    /// </summary>
	    private void OnSearchSuccess(Net.RemoteMusicListCallbackMessage msg)
	    {
		    if (msg.datas == null || msg.datas.Count <= 0)
			    return;
		    if (playerListInfo == null)
			    playerListInfo = new List<AudioSavedInfo>();
		    foreach (var item in msg.datas)
		    {
			    var fileManager = AudioManager.GetInstance().GetAudioFileManager(AudioFileInfoType.Remote);
			    AudioSavedInfo info = AudioManager.GetInstance().GetAudioInfo(AudioFileInfoType.Remote, item.id);
			    if (info == null)
			    {
				    info = new AudioSavedInfo()
				    {
					    AudioResourceId = item.id,
					    AudioFileType = AudioFileInfoType.Remote,
					    Name = item.resourceName,
					    Length = item.duration,
					    Md5 = item.version,
					    accId = item.accId,
					    resourceUrl_1 = item.resourceUrl_1,
					    creator = item.creator,
					    favorite = item.favorite
				    };
			    }

			    info.accId = item.accId;
			    info.AudioResourceId = item.id;
			    info.resourceUrl_1 = item.resourceUrl_1;
			    info.creator = item.creator;
			    info.favorite = item.favorite;

			    // A remote track whose MD5 matches an internal file is left out of both lists, so
			    // a built-in track is not listed again as remote.
			    if (AudioManager.GetInstance().GetAudioFileManager(AudioFileInfoType.Internal)
				    .GetAudioFileNameByMd5(info.Md5, "").Count == 0)
			    {
				    int idx = playerListInfo.FindIndex(e => (e.AudioResourceId == item.id));
				    if (idx >= 0)
				    {
					    playerListInfo[idx] = info;
				    }
				    else
				    {
					    playerListInfo.Add(info);
				    }
				    
				    searchListInfo.Add(info);
			    }
		    }

		    // The remote tab is rebuilt on each response and the search tab only while it is on.
		    // Results that arrive after switching away stay in searchListInfo.
		    InitRemoteList(playerListInfo, PlayerList);
		    
		    if (SearchToggle.isOn)
		    {
			    InitRemoteList(searchListInfo, SearchList);
		    }
	    }

	    /// <summary>
	    /// The tip shows at once, but the cache and views change only when the success callback
	    /// arrives. The second argument is 1 for internal tracks and 0 for any other type.
	    /// </summary>
	    private void OnFavoriteMusic(MusicItemBase item, bool isOn)
	    {
		    ShowTips((isOn ? LocalizationManager.GetTranslation("music_favorite_add") : LocalizationManager.GetTranslation("music_favorite_remove")));
		    if (isOn)
		    {
			    _gameManager.GetModule<RemoteMusicModule>().AddFavorite(item.Data.ResourceId,
				    item.Data.AudioType == AudioFileInfoType.Internal ? 1 : 0);
		    }
		    else
		    {
			    _gameManager.GetModule<RemoteMusicModule>().RemoveFavorite(item.Data.ResourceId,
				    item.Data.AudioType == AudioFileInfoType.Internal ? 1 : 0);
		    }
	    }

	    private void ShowTips(string text)
	    {
			tips.SetActive(true);
		    tips.GetComponentInChildren<Text>().text = text;
		    // Cancelling first restarts the one-second timer, so a new tip stays up the full
		    // second.
		    CancelInvoke("HideTips");
		    Invoke("HideTips", 1);
	    }

	    private void HideTips()
	    {
		    tips.SetActive(false);
		    // Leaves no pending hide behind when tips are hidden directly, as UpdateList and
		    // OnShow do.
		    CancelInvoke("HideTips");
	    }

	    private void OnCreateShow(LevelCreateType levelCreateType)
		{
		    // Only an empty-level creation opens the panel in create mode; other creation types
		    // are ignored.
		    if (levelCreateType == LevelCreateType.Empty)
		    {
			    this.isCreate = true;
			    this.Show();
		    }
	    }

	    protected override void OnShow()
	    {
		    base.OnShow();
		    if (isCreate)
		    {
			    this.DirectEditBtn.gameObject.SetActive(true);
		    }
		    else
		    {
			    this.DirectEditBtn.gameObject.SetActive(false);
		    }

		    // Each show starts on the internal tab; if this changes the toggle, its listener runs
		    // OnSelected.
		    this.SelectedToggle.isOn = true;
		    this.ParseLocalAudioList();
		    // The remote list is requested only while nothing is cached.
		    if (playerListInfo == null)
			    _gameManager.GetModule<RemoteMusicModule>().Search(0, 100,null);

		    this.HideTips();

		    if (favoriteListInfo == null)
		    {
			    _gameManager.GetModule<RemoteMusicModule>().GetFavorites(0);
				_gameManager.GetModule<RemoteMusicModule>().GetFavorites(1);
		    }
		    else
		    {
			    // With a cache present the view is rebuilt locally, with no request.
			    this.FavoriteList.Clear();
			    InitRemoteList(favoriteListInfo, FavoriteList);
		    }
	    }

	    private void OnLink()
	    {
		    // The URL itself is the localized text under this key.
		    Application.OpenURL(LocalizationManager.GetTranslation("creative_commons"));
	    }

	    /// <summary>
	    /// Looks the track up by the item's Key. A remote track is copied first: its bytes are read
	    /// by MD5 file name, and a deep clone has its remote fields cleared and is saved as Custom.
	    /// The level keeps that clone, so the cached remote info stays unchanged. Any other track
	    /// gets the list's file type written into its cached info.
	    /// </summary>
	    private void OnConfirmMusic(AudioFileInfoType fileType, IMusicItemData key)
	    {
		    AudioSavedInfo info = AudioManager.GetInstance().GetAudioInfo(fileType, key.Key);
		    if (info != null)
		    {
			    if (info.AudioFileType == AudioFileInfoType.Remote)
			    {
				    var bytes =AudioManager.GetInstance().GetAudioBytes(info.GetMd5FullName(),info.AudioFileType);
				    info = info.DeepClone();
					info.accId = 0;
					info.resourceUrl_1 = null;
					info.creator = null;
					info.favorite = 0;
				    info.AudioFileType = AudioFileInfoType.Custom;
				    AudioManager.GetInstance().SaveAudio(info,bytes);
			    }
			    else
			    {
				    info.AudioFileType = fileType;
			    }

			    // Every newly chosen track starts with its start and end times at 0.
			    info.StartTime = 0;
			    info.EndTime = 0;
			    LevelManager.GetInstance().SaveMusic(info);
		    }

		    // The reset and hide run even when no info was found for the key.
		    this.OnResetMusic();
		    this.Hide();
		    if (this.isCreate)
		    {
			    AudioManager.GetInstance().StopPlay();
		    }
	    }

	    private void OnSelectLocalMusic()
	    {
		 
		    this.StopMusic();
	    }

	    /// <summary>
	    /// After an import the imported list is read again and the new track is selected by its
	    /// file name.
	    /// </summary>
	    private void OnSelectLocalMusic(string musicName)
	    {
		    this.ParseLocalAudioList();
		    this.LocalList.SetSelect(musicName);
	    }

	    /// <summary>
	    /// Playback stops and _currentItem is dropped before the delete, so no later stop reaches
	    /// the removed item. The file is deleted by its Key before the list confirms.
	    /// </summary>
	    private void OnDeleteLocal(LocalMusicItem item)
	    {
		    this.StopMusic();
		    this._currentItem = null;
		    AudioManager.GetInstance().DeleteAudio(item.Data.Key);
		    this.LocalList.ConfirmDelete(item);
	    }

	    private void OnLoginSuccess()
	    {
	    }

	    private void OnPlayMusic(MusicItemBase item)
	    {
		    // Unity's object test; stopping the previous item first keeps one track playing at a
		    // time.
		    if (_currentItem)
		    {
			    _currentItem.Stop();
		    }
		    _currentItem = item;
		    _currentItem.Play();
	    }
	   
	    private void OnSelected(bool arg0)
	    {
		    this.StopMusic();
		    this.UpdateList();
	    }

	    /// <summary>
	    /// Each list is shown exactly when its toggle is on. While the search tab is on, any toggle
	    /// change empties its input and result view. searchListInfo itself is cleared only by
	    /// OnSearchMusic.
	    /// </summary>
	    private void UpdateList()
	    {
		    this.SelectedList.SetVisible(this.SelectedToggle.isOn);
		    this.LocalList.SetVisible(this.LocalToggle.isOn);
		    this.SearchList.SetVisible(this.SearchToggle.isOn);
		    this.PlayerList.SetVisible(this.PlayerToggle.isOn);
		    this.FavoriteList.SetVisible(this.FavoriteToggle.isOn);

		    this.HideTips();
		    if (this.SearchToggle.isOn)
		    {
			    this.SearchList.searchInput.text = string.Empty;
			    this.SearchList.Clear();
		    }
		    
	    }

	    private void OnReturnClick()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.RETURN);
			this.Hide();
		    this.OnResetMusic();
	    }

	    /// <summary>
	    /// In create mode the flag is cleared; otherwise the music edit panel is told to reset.
	    /// </summary>
	    private void OnResetMusic()
	    {
		    this.StopMusic();
            if (this.isCreate)
            {
                this.isCreate = false;
            }
            else
            {
                UIEventDispatcher.GetInstance().GetMainUI<MusicEdit.MusicEditPanel>().OnReset();
            }
	    }

	    /// <summary>
	    /// Every hide, by confirm or return, turns looping off and closes the music tip.
	    /// </summary>
	    public override void Hide()
	    {
		    base.Hide();
		    AudioManager.GetInstance().SetLooping(false);
		    Script.UILogic.Tips.TipsMusic.Instance.Close();
	    }

	    private void ParseAudioList()
	    {
		    List<AudioSavedInfo> audioInfo = AudioManager.GetInstance().GetAudioInfo(AudioFileInfoType.Internal);
		    this.AddAudioDataToList(audioInfo, this.SelectedList, AudioFileInfoType.Internal);
	    }

	    /// <summary>
	    /// The imported tracks belong to the logged-in account, so they are read on each show.
	    /// </summary>
	    private void ParseLocalAudioList()
	    {
		    List<AudioSavedInfo> audioInfo = AudioManager.GetInstance().GetAudioInfo(AudioFileInfoType.Custom);
		    this.AddAudioDataToList(audioInfo, this.LocalList, AudioFileInfoType.Custom);
	    }

	    /// <summary>
	    /// Numbers items from 1 in list order, so three infos get Index 1, 2 and 3, and replaces
	    /// the list's data as a whole.
	    /// </summary>
	    private void AddAudioDataToList(List<AudioSavedInfo> listInfo, MusicListBase selectList, AudioFileInfoType infoType)
	    {
		    int index = 1;
		    List<IMusicItemData> list = new List<IMusicItemData>();
		    foreach (var info in listInfo)
		    {
			    var itemData = ToMusicItemData(info, infoType);
			    itemData.Index = index++;
			    list.Add(itemData);
		    }

		    selectList.SetData(list);
	    }

	    private void InitRemoteList(List<AudioSavedInfo> listInfo, PCRemoteList selectList, AudioFileInfoType infoType = AudioFileInfoType.Remote)
	    {
		    int index = 1;
		    List<IMusicItemData> list = new List<IMusicItemData>();
		    foreach (var info in listInfo)
		    {
			    var itemData = ToMusicItemData(info, infoType);
			    itemData.Index = index++;
			    list.Add(itemData);
		    }

		    selectList.SetData(list);
	    }

	    /// <summary>
	    /// Remote infos become RemoteMusicItemData with account id, creator and URL; others become
	    /// plain MusicItemData. Key joins file name and MD5, so "a.mp3" with MD5 "f0" gives
	    /// "a.mp3_f0". favorite is true only for a stored 1.
	    /// </summary>
	    private IMusicItemData ToMusicItemData(AudioSavedInfo info, AudioFileInfoType infoType = AudioFileInfoType.Remote)
	    {
		    if (info.AudioFileType == AudioFileInfoType.Remote)
		    {
			    return new RemoteMusicItemData()
			    {
				    Name = info.GetNameWithoutExtension(),
				    Path = info.Name,
				    ResourceId = info.AudioResourceId,
				    Duration = info.Length,
				    Key = info.Name + "_" + info.Md5,
				    AudioType = info.AudioFileType,
				    MD5 = info.Md5,
				    accId = info.accId,
				    creator = info.creator,
				    resourceUrl_1 = info.resourceUrl_1,
				    favorite = info.favorite == 1
			    };
		    }
		    return new MusicItemData()
		    {
			    Name = info.GetNameWithoutExtension(),
			    Path = info.Name,
			    ResourceId = info.AudioResourceId,
			    Duration = info.Length,
			    Key = info.Name + "_" + info.Md5,
			    AudioType = info.AudioFileType == AudioFileInfoType.None ? infoType : info.AudioFileType,
			    favorite = info.favorite == 1
		    };
	    }
	    
	    /// <summary>
	    /// _currentItem stays set, so a later play or stop still reaches it.
	    /// </summary>
	    private void StopMusic()
	    {
		    if (this._currentItem != null)
		    {
			    this._currentItem.Stop();
		    }
	    }
	 
    }
}
