/*
 * Declares three interfaces: an add/remove pair for image resources, the icon, size, name and
 * details a resource exposes, and the callbacks a local music list receives.
 */
using UnityEngine.UI;
using UnityEngine;

public interface IImageStatistics
{
    void AddResource();
    void DelResource();
}

//资源数据接口
public interface IResourceData
{
    Sprite Icon { get; set; }
    /// <summary>
    /// Size is a string rather than a number, so the implementer decides how it is formatted.
    /// </summary>
    string Size { get; set; }
    string Name { get; set; }
    string Details { get; set; }
}

public interface ILocalMusicList
{
    void OnPlayMusic(Script.UILogic.MusicSelect.MusicItemBase item);
    void OnSelectLocalMusic(string musicName);
    void OnDeleteLocal(Script.UILogic.MusicSelect.LocalMusicItem obj);
    void OnConfirmMusic(Script.Manager.GameAudio.AudioFileInfoType fileType, Script.UILogic.MusicSelect.IMusicItemData key);
}
