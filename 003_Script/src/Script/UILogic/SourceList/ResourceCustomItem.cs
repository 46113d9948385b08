/*
 * A resource list entry that cannot be dragged and, while _canSwap is set, turns a click into a
 * delete request. A click on an item with a non-zero SrcId opens an OK/Cancel alert. Only OK
 * raises DeleteCompelte with this item, and the subscriber does the removal. Without _canSwap,
 * clicks follow the base item's behaviour.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using Script.Events;
using System;
using I2.Loc;
using Script.UILogic.Component;
using Script.Manager.Game;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Script.Net;
using Script.Manager.Net;
using Script.Manager;
using Script.Manager.GameAudio;
using Script.Manager.Config.ConfigData;
using Script.Manager.Config;

namespace Script.UILogic.SourceList
{
    public class ResourceCustomItem : ResourceDragItem
    {
        /// <summary>
        /// Raised with this item once the user confirms deletion. It is cleared in OnDestroy so a
        /// destroyed item holds no subscribers.
        /// </summary>
        public event Action<ResourceDragItem> DeleteCompelte;

        protected override void Init()
        {
            base.Init();
            // The drag image from the base class stays hidden because the drag handlers below do
            // nothing.
            DragImage.gameObject.SetActive(false);
        }

        private void OnDel()
        {
            Alert.ShowWithKey("source_page_delete_res?", AlertShowType.OK_Cancel, null, AlertShow);
        }

        private void AlertShow(AlertCloseType closeType)
        {
            if (closeType == AlertCloseType.OK)
            {
                DeleteCustomBlock();
            }
        }


        private void OnDestroy()
        {
            DeleteCompelte = null;
        }

        private void DeleteCustomBlock()
        {
            // No event is raised when there is no item data to identify what to delete.
            if (ItemData == null)
                return;

            DeleteCompelte?.Invoke(this);
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
        }

        public override void OnDrag(PointerEventData eventData)
        {
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
        }

        protected override void OnClickItem(GameObject obj)
        {
            if (_canSwap)
            {
                //拼块工作台情况下删除
                if (ItemData == null || ItemData.SrcId == 0)
                    return;

                OnDel();
            }
            else
            {
                base.OnClickItem(obj);
            }
        }

    }
}
