/*
 * Copyable set of boss edit values: health, reward count, position, animation lists, trigger
 * settings and an ordered list of key frames. After cloning, OnCopied makes sure the frame list
 * exists, seeding it with one Start frame that plays InitAnimation once at zero angle, zero offset
 * and scale 1.
 */
using System.Collections.Generic;
using Script.Interfaces;
using Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit
{
    public class BossEditCopyData:IPanelEditableData
    {
        public int SrcId;
        public int PositionIndex; //P数据累加
        public int HP;
        public int InitAnimation;
        public int RewardCount;
        public Vector2 Position;
        public LinkedList<BossKeyFrame> FrameList;
        public List<string> AnimationList;
        public List<string> AnimationClips;
        public TriggerData TriggerInfo;
        public bool Loop;
        public BossTriggerWay TriggerWay;
        public bool EnableBeHitEffect;

        private BossKeyFrame GetStartFrameData()
        {
            return new BossKeyFrame
            {
                Name = "Start", //这里没做国际化处理
                Action = new ActionData
                {
                    ActionState = InitAnimation,
                    IsLoop = false,
                },
                Transform = new TransformData
                {
                    Angle = 0,
                    Position = Vector2.zero,
                    Scale = 1
                },
                Track = new TrackData()
            };
        }

        public void OnCopied()
        {
            //这里是克隆后重置一些数据的地方
            if (FrameList != null)
            {
                // A frame list that came through the copy is kept; only a missing one is rebuilt.
                return;
            }
            FrameList = new LinkedList<BossKeyFrame>();
            FrameList.AddLast(GetStartFrameData());
        }

        public string GetPositionFlagName()
        {
            // Post-increment: with PositionIndex 0 this returns P0 and leaves 1, so the next call
            // gives P1.
            return "P" + PositionIndex++ ;
        }

        public void AddFrame(BossKeyFrame info)
        {
            // Needs FrameList to exist, so OnCopied or an assignment must come first.
            FrameList.AddLast(info);
        }
    }
}
