/*
 * Holds a serialized list of object resource entries and turns it into an Id-keyed dictionary on
 * request.
 */
using System.Collections.Generic;
using UgcCore.ResourcesCore;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class ResourcesConfigData : ConfigObject
    {
        public List<ObjectResourceItemData> ObjectResourceItemDatas;

        /// <summary>
        /// Builds a new dictionary on each call; a repeated Id throws, and so does a null list.
        /// </summary>
        public Dictionary<int, ObjectResourceItemData> GetObjectResourceItemDatas()
        {
            Dictionary<int, ObjectResourceItemData> result = new Dictionary<int, ObjectResourceItemData>(); 
            foreach (var objResData in ObjectResourceItemDatas)
            {
                result.Add(objResData.Id, objResData);
            }
            return result;
        }
    }
}
