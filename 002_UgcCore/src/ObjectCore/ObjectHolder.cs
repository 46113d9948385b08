/*
 * Keeps every created object in a registry keyed by Id, plus a grid index that maps each reference
 * grid cell to layer slots holding one object each. Objects enter through CreateObject or
 * AddObject, which also put them on stage. AddGridLocation locates an object and claims its cells,
 * and removing an object from the registry also frees the cells it holds. Destroying an object,
 * directly or through RemoveObject, unregisters it via its DestroyedEvent. Queries read either the
 * registry, by position, or the grid, by cell, area or layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using Object = System.Object;

namespace UgcCore.ObjectCore
{
    public class ObjectHolder : GameApplicationManager
    {
        private readonly Dictionary<int, CoreObject> _objectsList = new Dictionary<int, CoreObject>();

        /// <summary>
        /// Maps cell to layer index to object. A cell's inner dictionary is dropped once it is
        /// empty, so a missing cell means no object is there on any layer.
        /// </summary>
        private readonly Dictionary<Vector2, Dictionary<int, CoreObject>> _refGridLocation =
            new Dictionary<Vector2, Dictionary<int, CoreObject>>();

        internal ObjectHolder(GameApplication application) : base(application)
        {
        }

        public bool AddObject(CoreObject coreObject)
        {
            // An Id already present is rejected with false, and nothing is subscribed or staged.
            if (_objectsList.ContainsKey(coreObject.GetId()))
            {
                return false;
            }

            _objectsList.Add(coreObject.GetData().Id, coreObject);
            // This subscription lets a direct Destroy call on the object unregister it here as
            // well.
            coreObject.DestroyedEvent += ObjectDestroyedEvent;
            _gameApplication.AppStage.AddObject(coreObject);

            return true;
        }

        /// <summary>
        /// AddGridLocation calls Locate, so the cells claimed afterwards come from the new
        /// position.
        /// </summary>
        public void UpdateLocation(CoreObject coreObject, Vector3 newPosition)
        {
            RemoveGridLocation(coreObject);
            coreObject.SetPosition(newPosition);
            // The old cells are cleared before the move, like the parameterless overload, which
            // removes then re-adds.
            AddGridLocation(coreObject);
        }

        public void UpdateAllLocation()
        {
            // Each object is located and added without freeing the cells it held before, unlike
            // UpdateLocation.
            foreach (var coreObject in _objectsList.Values)
            {
                AddGridLocation(coreObject);
            }
        }

        public void AddGridLocation(CoreObject coreObject)
        {
            // Locate runs first so that GetLocation reflects the current position.
            coreObject.Locate();

            foreach (var location in coreObject.GetLocation())
            {
                if (_refGridLocation.ContainsKey(location))
                {
                    // The first object to claim a cell on a layer keeps it; a later object on the
                    // same layer and cell is not recorded there.
                    if (!_refGridLocation[location].ContainsKey(coreObject.GetLayerIndex()))
                    {
                        _refGridLocation[location].Add(coreObject.GetLayerIndex(), coreObject);
                    }
                }
                else
                {
                    var dic = new Dictionary<int, CoreObject> { { coreObject.GetLayerIndex(), coreObject } };
                    _refGridLocation.Add(location, dic);
                }
            }
        }

        /// <summary>
        /// 从网格中移除, 这里直接移除, 不需要单位坐标
        /// </summary>
        public void RemoveGridLocation(List<Vector2> grid, int layerIndex)
        {
            // A null owner removes whatever object holds that layer in each cell.
            RemoveGridLocation(grid, layerIndex, null);
        }

        private void RemoveGridLocation(List<Vector2> grid, int layerIndex, CoreObject owner)
        {
            foreach (var location in grid)
            {
                if (!_refGridLocation.TryGetValue(location, out var dic))
                {
                    continue;
                }

                // With an owner, a slot held by another object is left alone, so freeing one
                // object never evicts a different one that shares its cells.
                if (owner != null && (!dic.TryGetValue(layerIndex, out var held) || !ReferenceEquals(held, owner)))
                {
                    continue;
                }

                dic.Remove(layerIndex);
                if (dic.Count == 0)
                {
                    _refGridLocation.Remove(location);
                }
            }
        }

        /// <summary>
        /// 根据物体获取交集区域
        /// </summary>
        public List<CoreObject> GetCoverObjects(CoreObject coreObject)
        {
            return GetCoverObjects(coreObject.GetCenterPoint(), coreObject.GetSize(), coreObject.GetLayerIndex());
        }

        /// <summary>
        /// 根据物体的中心坐标和大小 获取交集区域
        /// </summary>
        public List<CoreObject> GetCoverObjects(Vector2 centerPoint, Vector2 size, int layerIndex)
        {
            // Size counts cells, so scaling it by the side length and halving gives the offset
            // from the center to the lowest corner; adding half a grid then lands on the first
            // cell's center. For center (4,4), size (2,2), side length 1 and half grid 0.5, the
            // reference point is (3.5,3.5).
            Vector3 referencePoint =
                centerPoint - (size * _gameApplication.GameApplicationConfig.StageConfigData.SideLength * 0.5f);
            referencePoint += _gameApplication.GameApplicationConfig.StageConfigData.HalfGridSize;
            var gridPoint = _gameApplication.AppStage.GetRefGridPointByWorldPosition(referencePoint);

            var coverList = new List<CoreObject>();
            // Scans size.x by size.y cells from that grid point and collects each distinct object
            // found on the layer.
            for (var j = (int)gridPoint.y; j < gridPoint.y + size.y; j++)
            {
                for (var i = (int)gridPoint.x; i < gridPoint.x + size.x; i++)
                {
                    var dic = GetObjectAtRefGrid(i, j);
                    if (dic == null)
                    {
                        continue;
                    }

                    if (!dic.TryGetValue(layerIndex, out var mapObject)) continue;
                    if (!coverList.Contains(mapObject))
                    {
                        coverList.Add(mapObject);
                    }
                }
            }

            return coverList;
        }

        public T CreateObject<T>(CoreObjectData data, params Object[] param) where T : CoreObject
        {
            T coreObject;
            // With extra arguments, Activator receives data and the whole param array as two
            // arguments, so T needs a constructor accepting CoreObjectData and object[]. If no
            // constructor matches, CreateInstance throws.
            if (param.Length == 0)
            {
                coreObject = (T)Activator.CreateInstance(typeof(T), data);
            }
            else
            {
                coreObject = (T)Activator.CreateInstance(typeof(T), data, param);
            }

            // AddObject's result is not checked, so an object with a duplicate Id is still
            // returned but is not registered.
            AddObject(coreObject);
            return coreObject;
        }

        public T CreateObjectAtScreenPoint<T>(CoreObjectData data, Vector2 screenPoint) where T : CoreObject
        {
            var position = _gameApplication.AppCamera.GetPositionFromScreenPoint(screenPoint);

            // The stage position is written into the data before construction, so the container is
            // built there.
            data.Position = _gameApplication.AppStage.WorldPositionToStagePoint(position);
            return CreateObject<T>(data);
        }

        private void ObjectDestroyedEvent(CoreObject coreObject)
        {
            RemoveFromList(coreObject);
        }

        public bool RemoveObject(CoreObject coreObject)
        {
            // Unregistering first means the DestroyedEvent raised by Destroy finds nothing left,
            // and its RemoveFromList call returns false with no effect.
            if (!RemoveFromList(coreObject))
            {
                return false;
            }

            coreObject.Destroy();
            return true;
        }

        private bool RemoveFromList(CoreObject coreObject)
        {
            if (coreObject == null)
            {
                return false;
            }

            // ContainsValue scans every entry and compares by reference, because CoreObject does
            // not override Equals.
            if (!_objectsList.ContainsValue(coreObject))
            {
                return false;
            }

            // Grid cells are freed before the registry entry is removed, and only the cells this
            // object still holds are touched.
            RemoveGridLocation(coreObject);
            _objectsList.Remove(coreObject.GetId());

            return true;
        }

        public bool HasObjectAtPoint(Vector2 point, float epsilon = 0.01f)
        {
            // The implicit bool conversion turns a null result into false.
            return GetObjectAtPoint(point, epsilon);
        }

        public bool HasObjectAtScreenPoint(Vector2 point)
        {
            var position = _gameApplication.AppCamera.GetPositionFromScreenPoint(point);
            return HasObjectAtPoint(position);
        }

        public CoreObject GetObjectAtPoint(Vector2 point, float epsilon = 0.01f)
        {
            foreach (var coreObject in _objectsList.Values)
            {
                // A linear scan in dictionary order that returns the first object whose container
                // local position lies within epsilon of the point in x and y.
                if (Vector2.Distance(point, coreObject.GetPosition()) < epsilon)
                {
                    return coreObject;
                }
            }

            return null;
        }

        public IEnumerable<CoreObject> GetAllObjects()
        {
            // This is a live view of the registry, so adding or removing objects while enumerating
            // it throws.
            return _objectsList.Values;
        }

        public IEnumerable<CoreObject> GetAllGridObjects()
        {
            // There is one entry per cell and layer, so an object covering four cells appears four
            // times; GetGridObjectCount counts distinct objects instead.
            var list = new List<CoreObject>();
            foreach (var dic in _refGridLocation.Values)
            {
                foreach (var coreObject in dic.Values)
                {
                    list.Add(coreObject);
                }
            }

            return list;
        }

        public void DestroyAll()
        {
            // The registry is copied first, because each Destroy raises DestroyedEvent, which
            // removes that entry from _objectsList during the loop.
            var tempDic = new Dictionary<int, CoreObject>();
            foreach (var objectsKeyValuePair in _objectsList)
            {
                tempDic.Add(objectsKeyValuePair.Key, objectsKeyValuePair.Value);
            }

            foreach (var tempKeyValuePair in tempDic)
            {
                tempKeyValuePair.Value.Destroy();
            }

            GC.Collect();
        }

        public List<CoreObject> GetCoverObjects(List<Vector2> gridList, int layerIndex)
        {
            var list = new List<CoreObject>();
            // Collects distinct objects on the layer across the given cells, skipping cells that
            // have no entry.
            foreach (var location in gridList)
            {
                var dic = GetObjectAtRefGrid(location);
                if (dic == null)
                {
                    continue;
                }

                if (!dic.TryGetValue(layerIndex, out var coreObject))
                {
                    continue;
                }

                if (!list.Contains(coreObject))
                {
                    list.Add(coreObject);
                }
            }

            return list;
        }

        public T CreateObjectAtRefGrid<T>(CoreObjectData data, Vector2 gridPoint) where T : CoreObject
        {
            // The data position is set before construction, so the container starts at the cell.
            var position = _gameApplication.AppStage.GetStagePositionAtRefGridPoint(gridPoint, true);
            data.Position = position;
            return CreateObject<T>(data);
        }


        public bool HasObjectAtRefGrid(Vector2 gridPoint, int layerIndex, params CoreObject[] exceptList)
        {
            var retObject = GetObjectAtRefGrid(gridPoint, layerIndex);
            if (retObject == null)
                return false;

            // params gives an empty array when no exceptions are passed; null arises only when
            // passed explicitly. In both cases any object found counts.
            if (exceptList == null)
                return true;

            foreach (var coreObject in exceptList)
            {
                if (ReferenceEquals(coreObject, retObject))
                {
                    return false;
                }
            }

            return true;
        }

        public int GetGridObjectCount()
        {
            var list = new List<CoreObject>();
            foreach (var grid in _refGridLocation.Values)
            {
                foreach (var coreObject in grid.Values)
                {
                    if (!list.Contains(coreObject))
                    {
                        list.Add(coreObject);
                    }
                }
            }

            return list.Count;
        }

        public List<T> GetObjectsInRangeByScreenPoint<T>(Vector2 screenPointStart, Vector2 screenPointEnd) where T : CoreObject
        {
            var startGrid = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(screenPointStart);
            var endGrid = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(screenPointEnd);

            return GetObjectsInRange<T>(startGrid, endGrid);
        }
        
        public List<T> GetObjectsInRange<T>(Vector2 startGrid, Vector2 endGrid) where T : CoreObject
        {
            var list = new List<T>();

            // The corners are normalized, so the two points may come in any order. For example,
            // start (5,2) and end (3,4) scan x 3 to 5 and y 2 to 4, nine cells with both ends
            // inclusive.
            var retStartGrid = new Vector2(Mathf.Min(startGrid.x, endGrid.x), Mathf.Min(startGrid.y, endGrid.y));
            var retEndGrid = new Vector2(Mathf.Max(startGrid.x, endGrid.x), Mathf.Max(startGrid.y, endGrid.y));

            for (var i = (int)retStartGrid.x; i <= (int)retEndGrid.x; i++)
            {
                for (var j = (int)retStartGrid.y; j <= (int)retEndGrid.y; j++)
                {
                    var dic = GetObjectAtRefGrid(new Vector2(i, j));
                    
                    if (dic == null)
                    {
                        continue;
                    }
                    

                    // Objects on every layer are collected, and each must be a T or the cast
                    // throws InvalidCastException.
                    foreach (var coreObject in dic.Values)
                    {
                        var retObject = (T) coreObject;
                        if (!list.Contains(retObject))
                            list.Add(retObject);
                    }
                }
            }

            return list;
        }

        public Dictionary<int, CoreObject> GetObjectAtRefGrid(Vector2 gridPoint)
        {
            // Returns null for a cell with no objects on any layer; keys match by Vector2.Equals,
            // which compares exactly.
            _refGridLocation.TryGetValue(gridPoint, out var dic);

            return dic;
        }

        public CoreObject GetObjectAtRefGrid(Vector2 gridPoint, int layerIndex)
        {
            var dic = GetObjectAtRefGrid(gridPoint);
            if (dic == null)
                return null;

            dic.TryGetValue(layerIndex, out var retObject);
            return retObject;
        }

        public Dictionary<int, CoreObject> GetObjectAtRefGrid(int x, int y)
        {
            return GetObjectAtRefGrid(new Vector2(x, y));
        }

        public void UpdateLocation(CoreObject coreObject)
        {
            // Removal uses the cells from the last Locate, and AddGridLocation then locates the
            // object again from its current position.
            RemoveGridLocation(coreObject);
            AddGridLocation(coreObject);
        }

        public void RemoveGridLocation(CoreObject coreObject)
        {
            // An object that was never located was never added to the grid, so there is nothing to
            // free.
            if (coreObject == null || !coreObject.IsLocated)
            {
                return;
            }

            RemoveGridLocation(coreObject.GetLocation(), coreObject.GetLayerIndex(), coreObject);
        }
    }
}
