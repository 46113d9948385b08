/*
 * Carries custom block actions (opening or closing the camera, confirming, deleting and adding)
 * with a source id and custom type; PageId and AllCustomDatas are left for callers to set.
 */
using System.Collections.Generic;
using Script.Interfaces;
using Script.Manager.Config.ConfigData;
using UgcCore.EventCore.EventImplements;

namespace Script.Events.UIEvent
{
    public class CustomBlockEvent : CommonEvent
    {
        /// <summary>
        /// These two strings equal PhotographEvent's camera names.
        /// </summary>
        public const string OpenCamera = "open_camera";
        public const string CloseCamera = "close_camera";
        public const string CustomBlockConfirm = "custom_block_confirm";
        public const string DeleteCustomBlock = "delete_custom_block";
        public const string AddCustomBlock = "add_custom_block";
        public int SourceId;
        public int PageId;
        public CustomType customType;
        public List<ISourceDisplayItemData> AllCustomDatas;

        /// <summary>
        /// When only a name is passed, SourceId is 0 and customType is CustomType.Other.
        /// </summary>
        public CustomBlockEvent(string eventName, int sourceId = 0, CustomType type = CustomType.Other) : base(eventName)
        {
            SourceId = sourceId;
            customType = type;
        }
    }
}
