/*
 * Loads the sound tables and wires them together: the base list of sounds is indexed by id, then
 * the block, player, gun and UI tables are resolved into maps from an event to the AudioData it
 * plays. OnAfterDeserialize does all of the resolving once, so the getters are plain dictionary
 * reads. Block, player and gun sounds are keyed first by a source id and then by event, while UI
 * sounds are keyed by event only. Every getter returns null for an unknown id or event instead of
 * throwing.
 */
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;
using UnityEngine;

namespace Script.Config.ConfigData
{
    /// <summary>
    /// 音频ID
    /// tb_sound_table
    /// </summary>
    public class AudioConfigData : ConfigObject
    {
        /// <summary>
        /// Base sound rows. The block, player, gun and UI tables refer to these through
        /// AudioSourceId.
        /// </summary>
        public List<AudioData> Datas;
        private readonly Dictionary<int, AudioData> datasDic = new Dictionary<int, AudioData>();

        /// <summary>
        /// 方块音效ID
        /// tb_blocksound_table
        /// </summary>
        public List<BlockAudio> blockAudios;

        /// <summary>
        /// Player 音效
        /// tb_playersound_table
        /// </summary>
        public List<PlayerAudio> playerAudios;

        /// <summary>
        /// 枪支 音效
        /// tb_weaponsound_table
        /// </summary>
        public List<GunAudio> gunAudios;

        /// <summary>
        /// UI 音效
        /// tb_UIsound_table
        /// </summary>
        public List<UIAudio> uiAudios;

        /// <summary>
        /// 方块音效ID 表示
        /// </summary>
        private readonly Dictionary<int, Dictionary<BlockAudioEvent, AudioData>> blockDics =
            new Dictionary<int, Dictionary<BlockAudioEvent, AudioData>>();

        /// <summary>
        /// 角色音效ID 表示
        /// </summary>
        private readonly Dictionary<int, Dictionary<PlayerAudioEvent, AudioData>> playerDics =
            new Dictionary<int, Dictionary<PlayerAudioEvent, AudioData>>();

        /// <summary>
        /// 枪支音效ID 表示
        /// </summary>
        private readonly Dictionary<int, Dictionary<GunAudioEvent, AudioData>> gunDics =
            new Dictionary<int, Dictionary<GunAudioEvent, AudioData>>();

        /// <summary>
        /// UI音效ID 表示
        /// </summary>
        private readonly Dictionary<UIAudioEvent, AudioData> uiDics = new Dictionary<UIAudioEvent, AudioData>();

        /// <summary>
        /// The order of the loops matters: datasDic must be complete before the event tables are
        /// resolved, because each event row is looked up through it.
        /// </summary>
        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            foreach (AudioData item in Datas)
            {
                // For a repeated sound id, only the first row is kept.
                if (!datasDic.ContainsKey(item.Id))
                {
                    datasDic.Add(item.Id, item);
                }
            }

            // Each block source gets its own fresh inner map, which is built here and then stored
            // under SourceId.
            foreach (BlockAudio item in blockAudios)
            {
                // A repeated SourceId is skipped as a whole, so its events are not merged into the
                // first row's map. The same rule holds for the player and gun tables below.
                if (!blockDics.ContainsKey(item.SourceId))
                {
                    Dictionary<BlockAudioEvent, AudioData> audioBlockDics =
                        new Dictionary<BlockAudioEvent, AudioData>();
                    foreach (BlockAudioItem blockAudioItem in item.items)
                    {
                        // Within one source, the first row for an event wins. The indexer on
                        // datasDic throws KeyNotFoundException if AudioSourceId names no row in
                        // Datas, so every referenced id must exist there.
                        if (!audioBlockDics.ContainsKey(blockAudioItem.Event))
                            audioBlockDics.Add(blockAudioItem.Event, datasDic[blockAudioItem.AudioSourceId]);
                    }

                    blockDics.Add(item.SourceId, audioBlockDics);
                }
            }

            // Same construction as the block table, for player sounds keyed by PlayerAudioEvent.
            foreach (PlayerAudio item in playerAudios)
            {
                if (!playerDics.ContainsKey(item.SourceId))
                {
                    Dictionary<PlayerAudioEvent, AudioData> audioPlayerDics =
                        new Dictionary<PlayerAudioEvent, AudioData>();
                    foreach (PlayerAudioItem playerAudioItem in item.items)
                    {
                        if (!audioPlayerDics.ContainsKey(playerAudioItem.Event))
                            audioPlayerDics.Add(playerAudioItem.Event, datasDic[playerAudioItem.AudioSourceId]);
                    }

                    playerDics.Add(item.SourceId, audioPlayerDics);
                }
            }

            // Same construction again, for gun sounds keyed by GunAudioEvent.
            foreach (GunAudio item in gunAudios)
            {
                if (!gunDics.ContainsKey(item.SourceId))
                {
                    Dictionary<GunAudioEvent, AudioData> audioGunDics =
                        new Dictionary<GunAudioEvent, AudioData>();
                    foreach (GunAudioItem gunAudioItem in item.items)
                    {
                        if (!audioGunDics.ContainsKey(gunAudioItem.Event))
                            audioGunDics.Add(gunAudioItem.Event, datasDic[gunAudioItem.AudioSourceId]);
                    }

                    gunDics.Add(item.SourceId, audioGunDics);
                }
            }

            // UI sounds need no source id: each event maps straight to one AudioData, and the
            // first row for an event wins.
            foreach (UIAudio item in uiAudios)
            {
                if (!uiDics.ContainsKey(item.Event))
                    uiDics.Add(item.Event, datasDic[item.AudioSourceId]);
            }
        }

        /// <summary>
        /// Returns null when no UI row used this event.
        /// </summary>
        public AudioData GetUI(UIAudioEvent uIAudioEvent)
        {
            return uiDics.ContainsKey(uIAudioEvent) ? uiDics[uIAudioEvent] : null;
        }

        /// <summary>
        /// Two-step lookup in which an unknown player id and an unknown event both give null.
        /// Example: GetPlayer(3, e), with player 3 present but e absent, returns null.
        /// </summary>
        public AudioData GetPlayer(int id, PlayerAudioEvent audioEvent)
        {
            if (!playerDics.ContainsKey(id))
            {
                return null;
            }

            return !playerDics[id].ContainsKey(audioEvent) ? null : playerDics[id][audioEvent];
        }

        public AudioData GetGun(int id, GunAudioEvent audioEvent)
        {
            if (!gunDics.ContainsKey(id))
            {
                return null;
            }

            return !gunDics[id].ContainsKey(audioEvent) ? null : gunDics[id][audioEvent];
        }

        public AudioData GetBlockEvent(int id, BlockAudioEvent audioEvent)
        {
            if (!blockDics.ContainsKey(id))
            {
                return null;
            }

            return !blockDics[id].ContainsKey(audioEvent) ? null : blockDics[id][audioEvent];
        }

        /// <summary>
        /// Returns the stored inner map itself, not a copy, so any change a caller makes to it
        /// alters what later lookups see.
        /// </summary>
        public Dictionary<BlockAudioEvent, AudioData> GetBlockAllEvent(int id)
        {
            return !blockDics.ContainsKey(id) ? null : blockDics[id];
        }

        /// <summary>
        /// Same as GetBlockAllEvent, for player sounds.
        /// </summary>
        public Dictionary<PlayerAudioEvent, AudioData> GetPlayerAllEvent(int id)
        {
            return !playerDics.ContainsKey(id) ? null : playerDics[id];
        }
    }

    /// <summary>
    /// 音频数据
    /// tb_sound_table
    /// </summary>
    [System.Serializable]
    public class AudioData
    {
        /// <summary>
        /// Stored as a ushort, so ids run from 0 to 65535. The int keys of datasDic take it by
        /// implicit widening.
        /// </summary>
        public ushort Id; //        关联音频来源表（国际化Label）ID

        public AudioType type;
        public string Name;

        // 音频源路径

        public string Path;
    }

    /// <summary>
    /// 音频来源
    /// tb_soundsource_table
    /// </summary>
    [System.Serializable]
    public class AudioSourceTable
    {
        public ushort Id;

        /// <summary>
        /// 关联音频事件表ID
        /// </summary>
        public ushort EventId;
    }

    /// <summary>
    /// 方块音效ID
    /// tb_blocksound_table
    /// </summary>
    [System.Serializable]
    public class BlockAudio
    {
        /// <summary>
        /// 关联方块音效源表
        /// </summary>
        public int SourceId;

        /// <summary>
        /// The event rows of this source, resolved into one inner map of blockDics.
        /// </summary>
        public List<BlockAudioItem> items;
    }

    /// <summary>
    /// 方块音效事件
    /// </summary>
    [System.Serializable]
    public class BlockAudioItem
    {
        /// <summary>
        /// 事件
        /// </summary>
        public BlockAudioEvent Event;

        /// <summary>
        /// 音效源ID
        /// </summary>
        public ushort AudioSourceId;
    }

    /// <summary>
    /// 角色音效ID
    /// tb_playersound_table
    /// </summary>
    [System.Serializable]
    public class PlayerAudio
    {
        /// <summary>
        /// 关联角色音频事件表
        /// </summary>
        public int SourceId;

        /// <summary>
        /// The event rows of this player source, resolved into one inner map of playerDics.
        /// </summary>
        public List<PlayerAudioItem> items;
    }

    /// <summary>
    ///角色音效事件
    /// </summary>
    [System.Serializable]
    public class PlayerAudioItem
    {
        /// <summary>
        /// 事件
        /// </summary>
        public PlayerAudioEvent Event;

        /// <summary>
        /// 音效源ID
        /// </summary>
        public ushort AudioSourceId;
    }

    /// <summary>
    /// UI音效ID
    /// tb_UIsound_table
    /// </summary>
    [System.Serializable]
    public class UIAudio
    {
        /// <summary>
        /// 音效事件
        /// </summary>
        public UIAudioEvent Event;

        /// <summary>
        /// Looked up in datasDic when the UI map is built.
        /// </summary>
        public ushort AudioSourceId;
    }

    /// <summary>
    ///枪支音效事件
    /// </summary>
    [System.Serializable]
    public class GunAudioItem
    {
        /// <summary>
        /// 事件
        /// </summary>
        public GunAudioEvent Event;

        /// <summary>
        /// 音效源ID
        /// </summary>
        public ushort AudioSourceId;
    }


    [System.Serializable]
    public class GunAudio
    {
        /// <summary>
        /// 关联枪支音效源表
        /// </summary>
        public int SourceId;

        /// <summary>
        /// The event rows of this gun source, resolved into one inner map of gunDics.
        /// </summary>
        public List<GunAudioItem> items;
    }
}
