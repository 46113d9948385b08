/*
 * Holds an editable boss block's settings on top of enemy data and moves them to and from a
 * separate copy used while editing. The key frame linked list is kept next to a JSON string.
 * OnBeforeSerialize writes the list into the string, and OnAfterDeserialize rebuilds the list from
 * it. CopyData builds the editing copy by a JSON round trip and calls OnCopied on it. Save takes
 * the edited copy's values back and refreshes the string at once.
 */
using System;
using System.Collections.Generic;
using Script.UILogic.BossBlockEdit;
using UnityEngine;
using Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements;
using Script.UILogic;
using PhysicsProject;
using Script.Module.Object.ObjectData;
using Newtonsoft.Json;

namespace Script.Manager.Object.ObjectData
{
    public class BossBlockData : EnemyData, Script.Interfaces.IPanelEditableData
    {
        public bool isEdited = false;
        public int InitAnimation;
        public int PositionIndex = 1;
        public int RewardCount;
        public int HP = 1;
        public TriggerData TriggerInfo = new TriggerData();
        public BossTriggerWay TriggerWay = BossTriggerWay.None;

        public LinkedList<BossKeyFrame> FrameList;
        public string FrameListString;
        public bool Loop = false;
        public bool EnableBeHitEffect;

        public override void OnBeforeSerialize()
        {
            // This runs before the emptiness check, so a null list is stored as the JSON text
            // "null", which deserializes back to a null list.
            FrameListString = JsonConvert.SerializeObject(FrameList);
            if (FrameList == null || FrameList.Count == 0)
            {
                // With no key frames the position index goes back to 1, its initial value.
                PositionIndex = 1;
            }
        }

        public override void OnAfterDeserialize()
        {
            // A missing or empty string leaves FrameList as it is instead of clearing it.
            if (!string.IsNullOrEmpty(FrameListString))
            {
                FrameList = JsonConvert.DeserializeObject<LinkedList<BossKeyFrame>>(FrameListString);
            }
        }

        public void Save(BossEditCopyData saveData)
        {
            HP = saveData.HP;
            Loop = saveData.Loop;
            PositionIndex = saveData.PositionIndex;
            RewardCount = saveData.RewardCount;
            // The list and trigger info are taken by reference from the copy, so this block now
            // shares them with saveData.
            FrameList = saveData.FrameList;
            TriggerInfo = saveData.TriggerInfo;
            TriggerWay = saveData.TriggerWay;
            EnableBeHitEffect = saveData.EnableBeHitEffect;
            SrcId = saveData.SrcId;
            // Called here so FrameListString matches the new list straight away.
            OnBeforeSerialize();
        }

        public BossEditCopyData CopyData(PhysicsBossSettings useConfig = null)
        {
            if (useConfig == null)
            {
                PhysicsBossSettings settings = (PhysicsBossSettings)ConfigData;
            }
            // Serializing and reading back gives a copy that shares no list or trigger object with
            // this block, so edits to it leave this block unchanged until Save.
            BossEditCopyData copyResult = JsonConvert.DeserializeObject<BossEditCopyData>(JsonConvert.SerializeObject(new BossEditCopyData()
            {
                SrcId = SrcId,
                HP = HP,
                Loop = Loop,
                RewardCount = RewardCount,
                InitAnimation = InitAnimation,
                PositionIndex = PositionIndex,
                Position = Position,
                FrameList = FrameList,
                TriggerInfo = TriggerInfo,
                TriggerWay = TriggerWay,
                EnableBeHitEffect = EnableBeHitEffect,
                AnimationClips = new List<string>()
            }));
            copyResult.OnCopied();
            return copyResult;
        }
    }
}
