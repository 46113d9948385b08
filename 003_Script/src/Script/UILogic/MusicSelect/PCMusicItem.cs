/*
 * A music item with all its behavior taken unchanged from MusicItemBase.
 */
using Script.Manager.GameAudio;
using Script.UILogic.Tips;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Script.UILogic.MusicSelect
{
    public class PCMusicItem : MusicItemBase
    {
    }
}
