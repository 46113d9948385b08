/*
 * Builds a group from a JSON list of (int, string) pairs stored in the group data and makes the
 * group act as one object. Children are parented to it and recentred around their combined bounds.
 * The group's size, location points and location centres are derived from them. Locate, lift,
 * visibility, enabled state, destroy and restore calls are passed on to every child.
 * LoadRealContent has to run first, since it creates _childrenList and _bounds, which the other
 * methods read. Groups cannot themselves be grouped.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Script.Manager.Object.ObjectData;
using UgcCore.DataCore;
using UgcCore.ObjectCore.Logic;
using Script.Interfaces;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class GroupBlock : EditObject, IRestorable
    {
        private GroupBlockData _groupBlockData;
        private List<EditObject> _childrenList;
        /// <summary>
        /// Children's combined bounds taken before they are recentred; its centre is subtracted
        /// from child positions and its min anchors the location points.
        /// </summary>
        private Bounds _bounds;

        public GroupBlock(GroupBlockData objectData) : base(objectData)
        {
            _groupBlockData = objectData;
        }

        protected override void LoadRealContent(int srcId = -1)
        {
            _childrenList = new List<EditObject>();
            List<UTuple<int, string>> tupleList =
                JsonConvert.DeserializeObject<List<UTuple<int, string>>>(_groupBlockData.BlockGroupData);
            foreach (UTuple<int, string> tuple in tupleList)
            {
                // The two values of each pair are passed as-is to ObjectManager.GetObject.
                EditObject editObject = ObjectManager.GetInstance().GetObject(tuple.Item1, tuple.Item2, true);
                editObject.SetParent(this);
                _childrenList.Add(editObject);
            }

            // Computed before any child moves, so the bounds are in the children's original
            // coordinates.
            _bounds = CalculateBounds(_childrenList);
            _groupBlockData.SetSize(_bounds.size);
            foreach (CoreObject coreObject in _childrenList)
            {
                // Children centred at (2,1) and (4,1), each of size (2,2), give bounds from (1,0)
                // to (5,2) with centre (3,1) and size (4,2); a child positioned at (4,1) moves to
                // (1,1), so the group's centre becomes its own origin.
                coreObject.SetPosition(coreObject.GetPosition() - _bounds.center);
            }

            // Cleared first so repeated loads do not keep adding centres.
            _objectData.LocationRelativeCenter.Clear();
            foreach (EditObject editObject in _childrenList)
            {
                foreach (Vector2 relativeCenter in editObject.GetLocationRelativeCenter())
                {
                    // Each child's relative centre is offset by that child's centre point, which
                    // gives centres relative to the group.
                    Vector2 result = relativeCenter + (Vector2)editObject.GetCenterPoint();
                    _objectData.LocationRelativeCenter.Add(result);
                }
            }

            AddObjectRenderer();
        }

        private Bounds CalculateBounds(List<EditObject> list)
        {
            // Starting from the first child's centre with zero size keeps the origin out of the
            // bounds; an empty list yields a zero-size box at the origin.
            Bounds bounds = new Bounds(list.Count > 0 ? (Vector2)list[0].GetCenterPoint() : Vector2.zero, Vector3.zero);
            foreach (EditObject editObject in list)
            {
                bounds.Encapsulate(new Bounds((Vector2)editObject.GetCenterPoint(), editObject.GetSize()));
            }

            return bounds;
        }

        protected override void CalculateLocationList()
        {
            Vector2 originPosition = GetLocationOrigin() + _gameApplication.GameApplicationConfig.StageConfigData.HalfGridSize;
            Vector2 originPoint = _gameApplication.AppStage.GetRefGridPointByWorldPosition(originPosition);
            _objectData.LocationPoints.Clear();
            foreach (CoreObject coreObject in _childrenList)
            {
                foreach (Vector2 location in coreObject.GetLocation())
                {
                    // Each child location is measured from the bounds min and shifted onto the
                    // group's origin grid point; with min (1,0), origin point (10,5) and location
                    // (3,1), the stored point is (12,6).
                    Vector2 point = location - (Vector2)_bounds.min + originPoint;
                    _objectData.LocationPoints.Add(point);
                }
            }

        }

        protected override void OnLocated()
        {
            base.OnLocated();
            foreach (CoreObject coreObject in _childrenList)
            {
                coreObject.Locate();
            }
        }

        protected override void OnLifted()
        {
            base.OnLifted();
            foreach (CoreObject coreObject in _childrenList)
            {
                ((EditObject)coreObject).Lift();
            }
        }

        protected override void SetVisible()
        {
            base.SetVisible();
            foreach (CoreObject coreObject in _childrenList)
            {
                coreObject.Visible = Visible;
            }
        }

        protected override void SetEnabled()
        {
            base.SetEnabled();
            foreach (CoreObject coreObject in _childrenList)
            {
                coreObject.Enabled = Enabled;
            }
        }

        /// <summary>
        /// Children are destroyed before the group and the list is set to null, so locate, lift,
        /// visibility or restore calls after Destroy would hit a null list.
        /// </summary>
        public override void Destroy()
        {
            foreach (CoreObject coreObject in _childrenList)
            {
                coreObject.Destroy();
            }

            _childrenList.Clear();
            _childrenList = null;
            base.Destroy();
        }

        public override bool CanGroup() => false;

        public void RestoreToEdit()
        {
            foreach (CoreObject coreObject in _childrenList)
            {
                (coreObject as IRestorable)?.RestoreToEdit();
            }
        }

        public void RestoreToPlay()
        {
            foreach (CoreObject coreObject in _childrenList)
            {
                (coreObject as IRestorable)?.RestoreToPlay();
            }
        }
    }
}
