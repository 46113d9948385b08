/*
 * Shows the reward popup after a mail claim, with one MailRewardItem per reward under Root and a
 * spinning effect behind them. Clicking an entry removes it, and removing the last one hides the
 * popup.
 */
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShowMailRewardView : MonoBehaviour
    {
        public MailRewardItem roleItemRenderer;
        private List<MailRewardData> _dataList;
        public Transform Root;
        public Transform EffectTrans;

        private List<MailRewardItem> _itemList = new List<MailRewardItem>();

        private void Awake()
        {
            roleItemRenderer.gameObject.SetActive(false);
        }

        public void SetData(List<MailRewardData> dataList)
        {
            _dataList = dataList;
            CreateView();
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Turns the effect 2 degrees clockwise about z every frame, so the speed depends on frame
        /// rate, for example 120 degrees per second at 60 fps.
        /// </summary>
        private void Update()
        {
            RotateEffect(new Vector3(0, 0, -2f));
        }

        public void RotateEffect(Vector3 rotate)
        {
            // 先获取当前挂载物体旋转量
            var objectRotation = EffectTrans.rotation;
            // 新旋转量
            var resultRotation = Quaternion.Euler(rotate);
            // 新旋转量 乘以 物体原本旋转量
            resultRotation = objectRotation * resultRotation;
            // Rebuilds the rotation from its Euler angles; the resulting orientation is the same
            // as resultRotation.
            EffectTrans.rotation = Quaternion.Euler(resultRotation.eulerAngles);
        }

        private void CreateView()
        {
            Clean();
            foreach (var data in _dataList)
            {
                var itemRenderer = Instantiate(roleItemRenderer);
                itemRenderer.gameObject.SetActive(true);
                itemRenderer.transform.SetParent(Root, false);
                itemRenderer.SetData(data);
                itemRenderer.ConfirmEvent += OnShopItemClick;
                _itemList.Add(itemRenderer);
            }
        }

        /// <summary>
        /// The popup is hidden before the last entry is removed. Only the first entry with a
        /// matching Id is destroyed, so duplicate ids need one click each.
        /// </summary>
        private void OnShopItemClick(MailRewardData data)
        {
            if (_itemList.Count == 1)
            {
                gameObject.SetActive(false);
            }
            foreach (var item in _itemList)
            {
                if (item.GetItemData().Id == data.Id)
                {
                    Destroy(item.gameObject);
                    // Return follows Remove at once, so the enumeration does not continue after
                    // the list has changed.
                    _itemList.Remove(item);
                    return;
                }
            }
        }

        private void Clean()
        {
            if (_itemList == null)
            {
                return;
            }

            foreach (var item in _itemList)
            {
                // DestroyImmediate clears the old entries in this frame, before the new ones are
                // added under Root.
                DestroyImmediate(item.gameObject);
            }

            _itemList.Clear();
        }
    }
}
