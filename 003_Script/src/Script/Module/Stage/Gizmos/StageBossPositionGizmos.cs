/*
 * Editor gizmo that shows a boss's movement path as a LineRenderer polyline and keeps per-keyframe
 * flags and a trigger area placed over the boss data. DrawTrack draws either the whole path or,
 * once SelectTrack picks a keyframe, only that keyframe's segment. CreateAll goes back to the
 * whole path. OnUpdate moves the flags and the trigger area from the copied edit data and then
 * redraws the track.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Object.ObjectData;
using Script.Module.View;
using Script.UILogic.BossBlockEdit;
using UgcCore.ObjectCore.Data;
using UgcCore.StageCore.Gizmos;
using UgcCore.Utils;
using UnityEngine;

namespace Script.Module.Stage.Gizmos
{
    public class StageBossPositionGizmos:  StageGizmosBase
    {
        private BossEditFlag _currentSelect;
        private LineRenderer _lineRenderer;
        private BossEditCopyData _data;
        private BossKeyFrame _drawFrame;
        private GameObject _triggerArea;
        private Material _material;
        private BossBlockData _bossData;
        private StageBossPositionGizmosRender _gizmosRender;
        /// <summary>
        /// Flags are keyed by keyframe Name, and OnUpdate moves only the flags whose name is
        /// present.
        /// </summary>
        private Dictionary<string, BossEditFlag> _bossEditFlags = new Dictionary<string, BossEditFlag>();
        public override string GetGizmosName()
        {
            return "BossPosition";
        }

        public override void AddGizmosRenderer(GameObject gameObject)
        {
            base.AddGizmosRenderer(gameObject);
        }

        public void SetData(BossEditCopyData data, BossBlockData bossData)
        {
        }

        public BossEditFlag AddPositionFlag(string id, Vector2 position)
        {
            return null;
        }
        
        public void RemovePositionFlag(string id)
        {
        }

        private void DrawTrack()
        {
            var posList = new List<Vector3>();
            // Points are offset by the centre of the camera view, except in the Edit state, where
            // the boss's own position is used.
            Vector2 offPoint = GameManager.GetInstance().GetApplication().AppCamera.GetViewBounds().center;
            if (GameManager.GetInstance().GetCurrentState() == GameStateDefine.Edit)
            {
                offPoint = (Vector2)_bossData.Position;
            }
            // With no selected keyframe, the line runs through each keyframe position followed by
            // its track's points, in list order.
            if (_drawFrame == null)
            {
                foreach (var f in _data.FrameList)
                {
                    posList.Add((Vector3)(f.Transform.Position + offPoint));
                    if (f.Track != null)
                    {
                        posList.AddRange(f.Track.GetRelativeList((Vector3)offPoint));
                    }
                }
            }
            else
            {
                // For a selected keyframe, only that keyframe, its track and the next keyframe's
                // position are drawn, which gives the segment leading to its successor. If the
                // keyframe is not in the list, the earlier line is left as it is.
                var curNode = _data.FrameList.Find(_drawFrame);
                if (curNode == null) return;
                posList.Add((Vector3)(_drawFrame.Transform.Position + offPoint));
                if (_drawFrame.Track != null)
                {
                    posList.AddRange(_drawFrame.Track.GetRelativeList((Vector3)offPoint));
                }
                var nextNode = curNode.Next;
                if (nextNode != null)
                {
                    posList.Add((Vector3)(nextNode.Value.Transform.Position + offPoint));
                }
            }

            // The count is set before the positions so the renderer uses exactly the new points
            // and drops any left over from a longer earlier path.
            _lineRenderer.positionCount = posList.Count;
            _lineRenderer.SetPositions(posList.ToArray());
        }

        public void Select(string id)
        {
        }

        public void Cancel()
        {
        }

        public void ClearAll()
        {
        }

        public void CreateAll()
        {

            _drawFrame = null;
        }

        public void SelectTrack(BossKeyFrame info)
        {
            _drawFrame = info;
        }

        private void OnUpdate(float obj)
        {
            if (_bossEditFlags == null)
            {
                return;
            }
          
            foreach (var bossKeyFrame in _data.FrameList)
            {
                if (_bossEditFlags.TryGetValue(bossKeyFrame.Name, out var flag))
                {
                    // Flags follow the data's position plus each keyframe's offset, which is not
                    // the offset DrawTrack uses.
                    flag.transform.position = (Vector3)(_data.Position + bossKeyFrame.Transform.Position);
                }
            }
            DrawTrack();

            _triggerArea.transform.position = (Vector3)(_data.Position + _data.TriggerInfo.Position);

        }

        protected override void OnSetVisible(bool visible)
        {
            base.OnSetVisible(visible);
        }
    }

}
