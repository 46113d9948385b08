/*
 * Stage container that owns numbered object layers and routes each added object to the layer
 * matching its layer index. CreateLayers rebuilds the whole set: it destroys the old layers, sorts
 * the new data by Index and stacks the layers, each one starting at the sum of the depths before
 * it.
 */
using System;
using System.Collections.Generic;
using UgcCore.ObjectCore.Layer;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace  UgcCore.StageCore.Container
{
    public class ObjectContainer:StageContainerBase
    {
       /// <summary>
       /// 先清空，再根据layerDatas 重新创建
       /// </summary>
       /// <param name="layerDatas"></param>
       /// <exception cref="ArgumentException"></exception>
       public void CreateLayers(ObjectLayerData[] layerDatas)
       {
           // Null is rejected with ArgumentException; an empty array simply clears every layer.
           if (layerDatas == null)
           {
               throw new ArgumentException();
           }
           ClearAllLayer();
           var layerDataList = new List<ObjectLayerData>(layerDatas);
           layerDataList.Sort(SortLayerData);
           var position = 0;
           foreach (var layerData in layerDataList)
           {
               // For example, indexes 2, 0 and 1 with depths 5, 3 and 4 sort to 0, 1, 2 and start
               // at positions 0, 3 and 7. A repeated Index keeps only its first entry and adds no
               // depth.
               if (_layers.ContainsKey(layerData.Index))
               {
                   continue;
               }
               _layers.Add(layerData.Index,new ObjectLayer(_containerTransform,layerData,position));
               position += layerData.Depth;
           }
       }

       private int SortLayerData(ObjectLayerData a,ObjectLayerData b)
       {
           if (a.Index > b.Index)
               return 1;
           return a.Index == b.Index ? 0 : -1;
       }
       
       public void ClearAllLayer()
       {
           foreach (var layer in _layers.Values)
           {
               layer.Destroy();
           }
           _layers.Clear();
       }

        public override void AddObject(CoreObject coreObject)
        {
            // An object whose layer index has no matching layer is not parented anywhere.
            if (_layers.TryGetValue(coreObject.GetLayerIndex(),out var layer))
            {
                layer.AddObject(coreObject);
            }
            else
            {
                
            }
        }


        public IEnumerable<int> GetlayerIndexArray()
        {
            return _layers.Keys;
        }

        public int GetLayerCount()
        {
            return _layers.Count;
        }

        /// <summary>
        /// 创建transform时调用，返回新创建的Container的名字
        /// </summary>
        /// <returns></returns>
        protected override string GetContainerName()
        {
            return "ObjectContainer";
        }
        
        private readonly Dictionary<int, ObjectLayer> _layers = new Dictionary<int, ObjectLayer>();
    }
}
