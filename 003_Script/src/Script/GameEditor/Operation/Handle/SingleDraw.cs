/*
 * Places one block of a given source id. The constructor looks up that id's editor config, which
 * holds a per-id count limit. Create makes the object at the touched world point, and OnCreated
 * lets subclasses add data to it. Dragging moves the object, previews its target cells and snaps
 * it on release. DragDraw paints instead: each time the finger enters a new grid cell in range, it
 * creates and places another copy.
 */
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using UgcCore.DataCore;
using Script.GameEditor.EditorAction;
using Script.Interfaces;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using Script.UILogic.Common;

namespace Script.GameEditor.Operation.Handle
{
    public class SingleDraw : OperationHandleBase, IDrawBlock
    {
        protected EditObject _editObject;
        protected int _sourceId;
        private EditSourceItemData _editSourceItemData;
        /// <summary>
        /// Grid cell that DragDraw last painted, so one cell gets at most one copy while the finger
        /// stays on it.
        /// </summary>
        private UnityEngine.Vector2 _lastGrid;

        public SingleDraw(int srcId)
        {
            _sourceId = srcId;
            DataConfigManager dataConfigManager = DataConfigManager.GetInstance();
            EditSourceListData configData = dataConfigManager.GetConfigData<EditSourceListData>("edit_source_list_data");
            _editSourceItemData = configData.GetEditSourceItemData(srcId);
        }

        /// <summary>
        /// 这个接口用于直接获取绘制好的EditObject
        /// </summary>
        /// <param name="editObject"></param>
        public void SetObject(IEditable editObject)
        {
            _editObject = editObject as EditObject;
        }

        public bool Create(Vector2 point)
        {
            // Creation is refused at the per-id limit, and the max-count prompt is shown.
            if (!CanCreated())
            {
                PromptText.ShowWithKey("edit_block_max_count", PromptTextPosition.Up,1.5f);
                return false;
            }
            var pos = _gameApplication.AppCamera.GetPositionFromScreenPoint(point);

            _editObject = EditAction.CreateObject(_sourceId, pos);
            OnCreated();
            return true;
        }

        protected virtual void OnCreated()
        {
        }

        public virtual bool CanLocateImmediately()
        {
            // The cast drops z, so only a size of exactly 1 by 1 places at once; for example (2,
            // 1) returns false.
            return ((Vector2) GetObjectDrawSize()).Equals(Vector2.one);
        }

        public void Locate(Vector2 screenPoint)
        {
            Locate(screenPoint, _editObject);
            HideLocation();
        }

        public void StartDrag(Vector2 screenPoint)
        {
            Lift();
        }

        public void Drag(Vector2 screenPoint)
        {
            _editObject.Drag();
            var newPoint = (Vector2) _gameApplication.AppCamera.GetPositionFromScreenPoint(screenPoint);
            // Skips the move and the preview when the finger's world point hasn't changed.
            if (newPoint.Equals(GetPosition()))
            {
                return;
            }

            _editObject.SetPosition(newPoint);
            if (!IsAreaInRange(screenPoint))
            {
                HideLocation();
            }
            else
            {
                DrawLocation();
            }
        }

        public void DrawLocation()
        {
            DrawLocation(_editObject);
        }

        public void EndDrag(Vector2 screenPoint)
        {
            Locate(screenPoint);
            HideLocation();
        }

        /// <summary>
        ///若在当前区域范围内，且越过了当前的格子就执行创建操作 
        /// </summary>
        /// <param name="screenPoint"></param>
        public void DragDraw(Vector2 screenPoint)
        {
            if (!IsAreaInRange(screenPoint))
            {
                return;
            }

            var refer = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(screenPoint);
            // Still on the last painted cell, so there is nothing to do.
            if (_lastGrid.Equals((Vector2) refer))
            {
                return;
            }

            if (!CanCreated())
            {
                PromptText.ShowWithKey("edit_block_max_count", PromptTextPosition.Up,1.5f);
                return;
            }

            // An object already in that cell on the same layer is replaced only if it can be
            // covered and its id differs from the painted block's id; otherwise this cell is
            // skipped.
            var editObject = _gameApplication.ObjectHolder.GetObjectAtRefGrid(refer, _editObject.GetLayerIndex()) as EditObject;
            if (editObject != null)
            {
                if (!editObject.CanBecovered())
                {
                    return;
                }

                if (editObject.GetId() == _editObject.GetId())
                {
                    return;
                }

                EditAction.RemoveObject(editObject);
            }

            // The cell is recorded before Create. Create replaces _editObject with the new copy,
            // which Locate then snaps into this cell.
            _lastGrid = refer;
            Create(screenPoint);
            Locate(screenPoint);
        }

        public bool CanCreated()
        {
            // Counts current objects of this source id against the configured limit; for example,
            // a limit of 5 with 5 already present refuses.
            return ObjectManager.GetInstance().GetCurrentObjectCountById(_sourceId) < _editSourceItemData.LimitCount;
        }

        public bool IsAreaInRange(Vector2 screenPoint)
        {
            return IsAreaInRange(screenPoint, GetObjectDrawSize());
        }

        protected virtual Vector3 GetObjectDrawSize()
        {
            // Before Create there is no object, so the size comes from the source id's object
            // data. Unity's implicit bool check also treats a destroyed object as missing.
            if (!_editObject)
            {
                return ObjectManager.GetInstance().GetObjectData(_sourceId).GetSize();
            }

            return _editObject.GetSize();
        }

        public void RemoveLocated()
        {
            EditAction.RemoveObject(_editObject);
        }

        public void Lift()
        {
            _editObject.Lift();
            DrawLocation();
        }

        public IEditable GetDrawObject()
        {
            return _editObject;
        }

        public void Dispose()
        {
        }

        public Vector2 GetPosition()
        {
            return _editObject.GetPosition();
        }
    }
}
