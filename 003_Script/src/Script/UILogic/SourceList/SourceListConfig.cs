/*
 * A source page backed by config data, with a custom toggle that turns swap mode on or off for
 * every drag item in _resourceItemDictionary. Turning it on enables background raycasts and starts
 * the shake animation; turning it off disables both. Clicking an item sends a SourceSelectEvent
 * with the page, row, column and the page's data list. Closing the page switches the toggle off
 * and saves the user's page list if swap mode was ever turned on.
 */
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.Events;
using Script.Interfaces;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using UnityEngine;

namespace Script.UILogic.SourceList
{
	public class SourceListConfig : SourceListBase
	{
		private bool _isSwap;

		private int _currentRow;
		
		public UgcComponent.UToggle CustomBtn;

		private void Awake()
		{
			CustomBtn.onValueChanged.AddListener(OnCustom);
		}
		

		public override void OnClose()
		{
			base.OnClose();
			CustomBtn.IsOn = false;
			Save();
		}
		
		private List<ISourceDisplayItemData> GetRowDataList(int row)
		{
			// The row argument is not used; every entry of the current page's Data is cast to the
			// display interface and returned.
			return _currentData.Data.ConvertAll(x => (ISourceDisplayItemData)x);
		}
		protected override void OnItemClick(ResourceDragItem item)
		{
			base.OnItemClick(item);
			int row = (int)item.GridPosition.x;
			List<ISourceDisplayItemData> list;
			list = GetRowDataList(row);
			int column = (int)item.GridPosition.y;
			// An empty item (SrcId of zero or below) is sent with column -1 instead of its grid
			// column.
			if (item.ItemData.SrcId <= 0)
			{
				column = -1;
			}

			SourceSelectEvent sourceSelectEvent = new SourceSelectEvent(_pageId,row,column,list);
			_uiEventCenter.DispatchEvent(sourceSelectEvent);
		}

		private void OnCustom(bool value)
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.EDIT);
			
			foreach (Dictionary<int,ResourceDragItem> dictionary in _resourceItemDictionary.Values)
			{
				foreach (ResourceDragItem dragItem in dictionary.Values)
				{
					dragItem.SetSwap(value);
				}
			}
			
			if (value)
			{
				// _isSwap is only ever set to true in this class, so once swap mode has been on,
				// every later close saves.
				_isSwap = true;
				OpenAllBackgroundRaycast();
				Shake();
			}
			else
			{
				// Raycasts go off before the shake stops; StopShake then resets each image's
				// rotation.
				CloseAllBackgroundRaycast();
				StopShake();
			}
		}

		protected override void OnCreateOneItem(ResourceDragItem itemGameObject)
		{
			base.OnCreateOneItem(itemGameObject);
		}

		public override void Clean()
		{
			base.Clean();
			
			foreach (Dictionary<int,ResourceDragItem> dictionary in _resourceItemDictionary.Values)
			{
				foreach (ResourceDragItem dragItem in dictionary.Values)
				{
					dragItem.Reset();
				}
			}
		}

		private void Save()
		{
			if (!_isSwap)
			{
				return;
			}
			// The whole page list is written under the "edit_source_file" key, not just the
			// current page.
			Manager.Storage.LocalStorageManager.GetInstance().SaveUserData("edit_source_file",SourcePageListUserData);
		}

		public void CloseAllBackgroundRaycast()
		{
			foreach (Dictionary<int,ResourceDragItem> dictionary in _resourceItemDictionary.Values)
			{
				foreach (ResourceDragItem dragItem in dictionary.Values)
				{
					dragItem.RaycastTarget = false;
				}
			}
		}

		private void OpenAllBackgroundRaycast()
		{
			foreach (Dictionary<int,ResourceDragItem> dictionary in _resourceItemDictionary.Values)
			{
				foreach (ResourceDragItem dragItem in dictionary.Values)
				{
					dragItem.RaycastTarget = true;
				}
			}
		}

		private void Shake()
		{
			foreach (Dictionary<int,ResourceDragItem> dictionary in _resourceItemDictionary.Values)
			{
				foreach (ResourceDragItem dragItem in dictionary.Values)
				{
					dragItem.CheckShake();
				}
			}
		}


		private void StopShake()
		{
			foreach (Dictionary<int,ResourceDragItem> dictionary in _resourceItemDictionary.Values)
			{
				foreach (ResourceDragItem dragItem in dictionary.Values)
				{
					dragItem.StopShake();
				}
			}
		}
	}
}
