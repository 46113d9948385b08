/*
 * Holds the serialized list of UI resource items and builds a new lookup keyed by Id from it each
 * time one is requested.
 */
using System.Collections.Generic;
using UgcCore.ResourcesCore;

namespace Script.Manager.Config.ConfigData
{
    public class UIConfigData : ConfigObject
    {
        public List<UIResourceItemData> UiResourceItemDatas;

        /// <summary>
        /// Dictionary.Add throws ArgumentException if two items share an Id, and the foreach throws
        /// if UiResourceItemDatas is null.
        /// </summary>
        public Dictionary<int, UIResourceItemData> GetUiResourceItemDatas()
        {
            var dict = new Dictionary<int, UIResourceItemData>();
            foreach (var uiUiResourceItemData in UiResourceItemDatas)
            {
                dict.Add(uiUiResourceItemData.Id, uiUiResourceItemData);
            }

            return dict;
        }
    }
}
