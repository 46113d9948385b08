/*
 * Shows a set of clothes entries as clickable items cloned from a hidden template, while spinning
 * an effect transform every frame. Confirming an item removes it, and confirming the last
 * remaining item also hides the whole content. SetData rebuilds the items and activates the
 * content.
 */
using System;
using System.Collections.Generic;
using Script.Interfaces;
using UnityEngine;

namespace Script.UILogic.Shop
{
    public class ShopShowClothesContent : MonoBehaviour
    {
        public ShopShowClothesItem roleItemRenderer;
        private List<ShopShowClothesItem> _itemList = new List<ShopShowClothesItem>();
        private List<IShopItemData> _dataList;

        public Transform Root;
        public event Action<IShopItemData> ShopItemClickEvent;   
        public Transform EffectTrans;
        
        private void Awake()
        {
            roleItemRenderer.gameObject.SetActive(false);
        }

        public void SetData(List<IShopItemData> dataList)
        {
            _dataList = dataList;
            CreateView();
            gameObject.SetActive(true);
        }

        private void Update()
        {
            // The step is 2 degrees per frame and is not scaled by frame time, so the spin speed
            // follows the frame rate.
            RotateEffect(new Vector3(0, 0, -2));
        }

        public void RotateEffect(Vector3 rotate)
        {
            var angle = EffectTrans.rotation;
            var newAngle = Quaternion.Euler(rotate);
            // Multiplying the current rotation on the right applies the step about the effect's
            // local z axis.
            newAngle = angle * newAngle;
            EffectTrans.rotation = Quaternion.Euler(newAngle.eulerAngles);
        }

        private void CreateView()
        {
            Clean();
            foreach (var shopItem in _dataList)
            {
                var item = GameObject.Instantiate(roleItemRenderer);
                item.gameObject.SetActive(true);
                item.transform.SetParent(Root, false);
                item.SetData(shopItem);
                item.ConfirmEvent += OnShopItemClick;
                _itemList.Add(item);
            }
        }

        private void OnShopItemClick(IShopItemData data)
        {
            // The count is checked before removal. With one item left, a click both hides the
            // content and removes that item; with two items, only the clicked one goes.
            if (_itemList.Count == 1)
            {
                gameObject.SetActive(false);
            }
            foreach (var shopClothesItem in _itemList)
            {
                if (shopClothesItem.GetItemData().ItemId == data.ItemId)
                {
                    Destroy(shopClothesItem.gameObject);
                    // Returning right after Remove is required, since continuing the foreach over
                    // a changed list throws InvalidOperationException. Destroy here waits until
                    // the end of the frame, unlike the DestroyImmediate calls in Clean.
                    _itemList.Remove(shopClothesItem);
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
                GameObject.DestroyImmediate(item.gameObject);
            }
            
            _itemList.Clear();
        }
    }
}
