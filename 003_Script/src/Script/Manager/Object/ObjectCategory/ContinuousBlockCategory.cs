/*
 * Keeps the join marks of continuous blocks in step with their neighbours while a level is being
 * edited. Each block holds a four-bit side value, where bit 1 is left, 2 is up, 4 is right and 8
 * is down, following the order GetAroundObjects returns. A set bit marks a side with no adjacent
 * block of the same source id. When a block is placed, the bits it shares with matching neighbours
 * are cleared on both blocks. Lifting or removing a block sets those bits again on the neighbours.
 * Per-object handlers are attached when edit mode starts and whenever a continuous block is
 * created.
 */
using System.Collections.Generic;
using Script.GameEditor.EditorAction;
using Script.Manager.Level;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Object.ObjectData;
using Script.Manager.Game;
using UnityEngine;
using UgcCore.ObjectCore.Logic;

namespace Script.Manager.Object.ObjectCategory
{
    public class ContinuousBlockCategory : ObjectCategoryBase
    {
        /// <summary>
        /// Side bit to set or clear on a neighbour, indexed by its position in GetAroundObjects
        /// (left, up, right, down). Each entry is the neighbour's side that faces back: the left
        /// neighbour's right (4), the upper one's down (8), the right one's left (1) and the lower
        /// one's up (2).
        /// </summary>
        private byte[] _sideValue = new byte[] { 0x4, 0x8, 0x1, 0x2 };

        public ContinuousBlockCategory()
        {
            // Handlers are only wired once level editing has been initialised, because the object
            // list they walk is not read until then.
            this._levelManager.LevelEditInitedEvent += this.OnLevelEdit;
        }

        private void OnLevelEdit()
        {
            // Removing before adding keeps a single subscription when edit initialisation fires
            // more than once.
            this._objectManager.CreateObjectEvent -= this.OnCreateObject;
            this._objectManager.CreateObjectEvent += this.OnCreateObject;
            this._objectManager.ObjectRemovedEvent -= this.OnRemoveObject;
            this._objectManager.ObjectRemovedEvent += this.OnRemoveObject;
            // Blocks that already exist when editing starts raise no create event, so their
            // per-object handlers are attached here instead.
            Dictionary<int, EditObject> objectList = this._objectManager.GetObjectListByType(ObjectType.ContinuousBlock);
            if (objectList == null)
            {
                return;
            }
            foreach (EditObject editObject in objectList.Values)
            {
                CoreObject coreObject = editObject;
                coreObject.LocatedEvent += this.OnOneObjectLocated;
                coreObject.LiftEvent += this.OnLiftObject;
                coreObject.MultipleLiftEvent += this.OnMultipleLift;
            }
        }

        /// <summary>
        /// Handles a block lifted as part of a multi-selection. Neighbours that are also selected
        /// are lifted with it, so their sides stay joined and only unselected matching neighbours
        /// have their facing side set again.
        /// </summary>
        private void OnMultipleLift(CoreObject obj)
        {
            if (!(obj is ContinuousBlock))
            {
                return;
            }
            List<ContinuousBlock> aroundObjects = this.GetAroundObjects(obj);
            int srcId = obj.GetSrcId();
            for (int index = 0; index < aroundObjects.Count; ++index)
            {
                ContinuousBlock block = aroundObjects[index];
                
                if (EditAction.GetSelectObjects().Contains(block))
                    continue;

                if (block && (block.GetSrcId() == srcId))
                {
                    block.AddSide(this._sideValue[index]);
                }
            }
        }

        /// <summary>
        /// A lifted block no longer touches anything, so matching neighbours regain their facing
        /// side. The block itself is set to 15, with all four bits set.
        /// </summary>
        private void OnLiftObject(CoreObject obj)
        {
            if (!(obj is ContinuousBlock))
            {
                return;
            }
            List<ContinuousBlock> aroundObjects = this.GetAroundObjects(obj);
            int srcId = obj.GetSrcId();
            for (int index = 0; index < aroundObjects.Count; ++index)
            {
                ContinuousBlock continuousBlock = aroundObjects[index];
                if (continuousBlock && (continuousBlock.GetSrcId() == srcId))
                {
                    continuousBlock.AddSide(this._sideValue[index]);
                }
            }
            (obj as ContinuousBlock).SetSide(15);
        }

        /// <summary>
        /// Same neighbour update as a single lift, for a block deleted from the level. The removed
        /// block's own value is left as it is.
        /// </summary>
        private void OnRemoveObject(EditObject obj)
        {
            if (!(obj is ContinuousBlock))
            {
                return;
            }
            List<ContinuousBlock> aroundObjects = this.GetAroundObjects(obj);
            int srcId = obj.GetSrcId();
            for (int index = 0; index < aroundObjects.Count; ++index)
            {
                ContinuousBlock continuousBlock = aroundObjects[index];
                if (continuousBlock && (continuousBlock.GetSrcId() == srcId))
                {
                    continuousBlock.AddSide(this._sideValue[index]);
                }
            }
        }

        private void OnCreateObject(EditObject obj)
        {
            if (!(obj is ContinuousBlock))
            {
                return;
            }
            obj.LocatedEvent += this.OnOneObjectLocated;
            obj.LiftEvent += this.OnLiftObject;
            obj.MultipleLiftEvent += this.OnMultipleLift;
        }

        /// <summary>
        /// Always returns four entries in the order left, up, right, down, one world unit from the
        /// block's centre and on the block's own layer. An entry is null when that cell is empty or
        /// holds something other than a ContinuousBlock. A null input returns null rather than a
        /// list, so callers need a non-null object.
        /// </summary>
        private List<ContinuousBlock> GetAroundObjects(CoreObject coreObject)
        {
            if (coreObject == null)
            {
                return null;
            }

            List<ContinuousBlock> result = new List<ContinuousBlock>();
            Vector2 refGridPointByWorldPosition = this._stage.GetRefGridPointByWorldPosition(coreObject.GetCenterPoint() + Vector3.left);
            ContinuousBlock leftBlock = this._objectHolder.GetObjectAtRefGrid(refGridPointByWorldPosition, coreObject.GetLayerIndex()) as ContinuousBlock;
            refGridPointByWorldPosition = this._stage.GetRefGridPointByWorldPosition(coreObject.GetCenterPoint() + Vector3.up);
            ContinuousBlock upBlock = this._objectHolder.GetObjectAtRefGrid(refGridPointByWorldPosition, coreObject.GetLayerIndex()) as ContinuousBlock;
            refGridPointByWorldPosition = this._stage.GetRefGridPointByWorldPosition(coreObject.GetCenterPoint() + Vector3.right);
            ContinuousBlock rightBlock = this._objectHolder.GetObjectAtRefGrid(refGridPointByWorldPosition, coreObject.GetLayerIndex()) as ContinuousBlock;
            refGridPointByWorldPosition = this._stage.GetRefGridPointByWorldPosition(coreObject.GetCenterPoint() + Vector3.down);
            ContinuousBlock downBlock = this._objectHolder.GetObjectAtRefGrid(refGridPointByWorldPosition, coreObject.GetLayerIndex()) as ContinuousBlock;
            result.Add(leftBlock);
            result.Add(upBlock);
            result.Add(rightBlock);
            result.Add(downBlock);
            return result;
        }

        /// <summary>
        /// Starts from 15 and clears one bit for each matching neighbour, clearing that neighbour's
        /// facing bit as well. For example, with matching blocks to the left (index 0) and below
        /// (index 3), the value is 15 - 1 - 8 = 6, so the up and right bits stay set.
        /// </summary>
        private void OnOneObjectLocated(CoreObject obj)
        {
            List<ContinuousBlock> aroundObjects = this.GetAroundObjects(obj);
            int srcId = obj.GetSrcId();
            byte newValue = 15;
            for (int index = 0; index < aroundObjects.Count; ++index)
            {
                ContinuousBlock continuousBlock = aroundObjects[index];
                if (continuousBlock && (continuousBlock.GetSrcId() == srcId))
                {
                    continuousBlock.RemoveSide(this._sideValue[index]);
                    newValue -= (byte) ((int) Mathf.Pow(2f, index));
                }
            }
            (obj as ContinuousBlock).SetSide(newValue);
        }
    }
}
