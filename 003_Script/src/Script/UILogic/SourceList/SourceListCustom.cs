/*
 * Shows the user's custom blocks, photos and voice recordings, in ResourceCustomItem cells that
 * already sit in rows under RowObject's parent. CreateView treats each HorizontalLayoutGroup as a
 * row, gives its cells row and column positions, and subscribes to their click and delete events.
 * OnShow, the custom-block-confirm event and a finished delete all refill the cells through
 * ParseCustomData. The add buttons refuse once three photo or three voice blocks exist, and the
 * delete button puts every cell into shake-and-swap mode. A finished delete removes the block,
 * saves it and sends out the new full list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Script.Events.UIEvent;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Level;
using Script.Module.UI;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using ConfigData = Script.Manager.Config.ConfigData;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UILogic.SourceList
{
	/// <summary>
	/// Display data built by GetCustomConfigList for one photo or voice block.
	/// </summary>
	public class SourceCustomData: ISourceDisplayItemData
	{
		public int SrcId { get; set; }
		public string ThumbPath { get; set; }
		public CustomEditSourceType SourceType { get; set; }
	}
	public class SourceListCustom : SourceListBase
	{

		public Button AlbumBtn;
		public Button PhotoBlockBtn;
		public Button AnimationBlockBtn;
		public Button AudioBlockBtn;
		
		public Button DeleteBtn;
		
		private LevelCustomBlock _customUserData;
		
		private readonly List<ResourceCustomItem> _itemList = new List<ResourceCustomItem>();
		
		private void Awake()
		{
			DeleteBtn.onClick.AddListener(OnDeleteClick);
			AlbumBtn.onClick.AddListener(OnAlbumBlockClick);
			PhotoBlockBtn.onClick.AddListener(OnPhotoBlockClick);
			AnimationBlockBtn.onClick.AddListener(OnAnimationBlockClick);
			AudioBlockBtn.onClick.AddListener(OnAudioBlockClick);
		}
		/// <summary>
		/// Unlike the config page, only the cells whose GridPosition row matches are collected, in
		/// cell order.
		/// </summary>
		private List<ISourceDisplayItemData> GetRowDataList(int row)
		{
			List<ISourceDisplayItemData> list = new List<ISourceDisplayItemData>();
			foreach (ResourceCustomItem dragItem in _itemList)
			{
				if ((int)dragItem.GridPosition.x == row)
				{
					list.Add(dragItem.ItemData);
				}
			}
			return list;
		}
		protected override void OnItemClick(ResourceDragItem item)
		{
			base.OnItemClick(item);
			int row = (int)item.GridPosition.x;
			List<ISourceDisplayItemData> list;
			list = GetRowDataList(row);
			int column = (int)item.GridPosition.y;
			// Cells emptied by Reset have null ItemData, so null is checked here as well as SrcId;
			// both send column -1.
			if (item.ItemData==null || item.ItemData.SrcId <= 0)
			{
				column = -1;
			}

			Events.SourceSelectEvent sourceSelectEvent = new Events.SourceSelectEvent(_pageId,row,column,list);
			_uiEventCenter.DispatchEvent(sourceSelectEvent);
		}

		private void OnAudioBlockClick()
		{
			//录音机最多3个
			if (_customUserData!=null && _customUserData.VoiceBlock.Count>=3)
			{
				PromptText.ShowWithKey("source_page_full",PromptTextPosition.Up);
				return;
			}
			_panelController.ShowPanel<AudioRecorderPanel>();
		}

		protected override void CreateView()
		{
			Transform rootTransform = RowObject.transform.parent;
			int rowCount = 0;
			// This overload returns only active components, in hierarchy order; for example, the
			// third cell of the second row found gets the position (1, 2).
			foreach (HorizontalLayoutGroup rowTransform in rootTransform.GetComponentsInChildren<HorizontalLayoutGroup>())
			{
				int itemCount = 0;
				_rowItemList.Add(rowTransform.gameObject);
				foreach (ResourceCustomItem itemGameObject in rowTransform.GetComponentsInChildren<ResourceCustomItem>())
				{
					// Handlers are added with +=, so each CreateView run adds one more
					// subscription per cell.
					itemGameObject.ClickEvent += OnItemClick;
					itemGameObject.DeleteCompelte += DeleteComplete;
					itemGameObject.SetPosition(rowCount,itemCount);
					itemCount++;
					_itemList.Add(itemGameObject);
				}
				rowCount++;
			}
		}

		public override void OnClose()
		{
			base.OnClose();
			StopShake();
		}

		private void OnAnimationBlockClick()
		{
		}

		private void OnPhotoBlockClick()
		{
			
			//相片码最多3个
			if (_customUserData != null && _customUserData.PhotoBlock.Count >= 3)
			{
				PromptText.ShowWithKey("source_page_full",PromptTextPosition.Up);
				return;
			}
			
			_panelController.ShowPanel<PhotographPanel>();
		}

		private void OnAlbumBlockClick()
		{
		}

		private void OnDeleteClick()
		{
			Shake();
		}

		public override void Init(Manager.Storage.UserStorage.EditSourcePageListUserData editSourcePageListUserData, int pageId)
		{
			base.Init(editSourcePageListUserData, pageId);
			// base.Init calls Clean, which removes this listener first, so re-initialising keeps a
			// single registration.
			_uiEventCenter.AddEventListener("custom_block_confirm",OnCustomBlockConfirm);
		}

		public override void Clean()
		{
			// The rows here are scene objects that get reused, so the list is only emptied and
			// nothing is destroyed.
			_rowItemList.Clear();
			ClearItem();
			// _uiEventCenter is null until Init has set it, hence the null-conditional call.
			_uiEventCenter?.RemoveListener("custom_block_confirm",OnCustomBlockConfirm);
		}

		private void ClearItem()
		{
			foreach (ResourceCustomItem customItem in _itemList)
			{
				// Reset passes null to SetData, which hides the cell's image.
				customItem.Reset();
			}
			_resourceItemDictionary.Clear();
		}

		private void OnCustomBlockConfirm(CoreEvent obj)
		{
			// Any event that is not a CustomBlockEvent is ignored.
			if (!(obj is CustomBlockEvent customBlockEvent))
			{
				return;
			}
			ClearItem();
			ParseCustomData();
			// After a confirm, the refreshed cell list is sent out as a "delete_custom_block"
			// event carrying the confirmed source id.
			CustomBlockEvent customBlock = new CustomBlockEvent("delete_custom_block",customBlockEvent.SourceId,
				ConfigData.CustomType.Other)
			{
				AllCustomDatas = GetAllData(),
				PageId = _pageId
			};
			_uiEventCenter.DispatchEvent(customBlock);
		}

		private void DeleteComplete(ResourceDragItem item)
		{
			// StopShake also turns swap off on every cell, so no drag can start while the list is
			// being rebuilt.
			StopShake();
			ISourceDisplayItemData itemData = item.ItemData;
			// _customUserData must already be set by an earlier ParseCustomData call; the block is
			// removed and saved before the cells are refilled.
			_customUserData.RemoveItemBySrcId(itemData.SrcId);
			LevelManager.GetInstance().GetLocalLevelHandler().SaveCustomBlockData(_customUserData);
			ClearItem();
			// The edited block is passed in, so ParseCustomData uses it instead of loading the
			// data again from the level handler.
			ParseCustomData(_customUserData);
			CustomBlockEvent customBlock = new CustomBlockEvent("delete_custom_block",itemData.SrcId,
				ConfigData.CustomType.Other)
			{
				AllCustomDatas = GetAllData(),
				PageId = _pageId
			};
			_uiEventCenter.DispatchEvent(customBlock);
		}

		List<ISourceDisplayItemData> GetAllData()
		{
			// One entry per cell, in cell order; cells left empty add null, so the list length
			// always equals the cell count.
			List<ISourceDisplayItemData> list = new List<ISourceDisplayItemData>();
			foreach (ResourceCustomItem customItem in _itemList)
			{
				list.Add(customItem.ItemData);
			}
			return list;
		}
		
		protected override void OnShow()
		{
			base.OnShow();
			ParseCustomData();
		}
		
		private void ParseCustomData(LevelCustomBlock levelCustomBlock = null)
		{
			// A block that is passed in wins; otherwise the local level handler's saved custom
			// block data is used.
			_customUserData = levelCustomBlock!=null?levelCustomBlock:LevelManager.GetInstance().GetLocalLevelHandler().GetCustomBlockData();
			if (_customUserData==null)
			{
				// With no blocks, only the items are reset; the confirm listener stays
				// registered.
				ClearItem();
				return;
			}
			
			if (!_customUserData.HasUserData())
			{
				ClearItem();
				return;
			}

			
			List<ISourceDisplayItemData> list = GetCustomConfigList(_customUserData);

			// Only min(data count, cell count) cells are filled: with 3 blocks and 8 cells, cells
			// 0 to 2 are set and the rest keep their current data; with 7 blocks and 5 cells, the
			// last 2 blocks are not shown.
			for (int i = 0,max = Mathf.Min(list.Count,_itemList.Count); i < max; i++)
			{
				_itemList[i].SetData(list[i]);
			}
		}

		private List<ISourceDisplayItemData> GetCustomConfigList(LevelCustomBlock userList)
		{
			List<ISourceDisplayItemData> list = new List<ISourceDisplayItemData>();
			ConfigData.CustomEditSourceListData customEditSourceListData = DataConfigManager.GetInstance().GetConfigData<ConfigData.CustomEditSourceListData>("edit_source_custom_page_list");
			
			// A local level handler with an empty name is used only to get the directory where
			// photo images are stored.
			LevelSourceHandler levelSource =
				new LevelSourceHandler(LevelLoader.LevelType.Local, "");
			// Photos are added before voices, so photos take the first cells. A block whose SrcId
			// has no config entry is skipped.
			foreach (CustomBlockSaveItem customBlockSaveItem in userList.PhotoBlock.Values)
			{
				ConfigData.CustomEditSourceItemData data = customEditSourceListData.GetCustomDataBySrcId(customBlockSaveItem.SrcId);
				if (data!=null)
				{
					SourceCustomData sourceCustomData = new SourceCustomData()
					{
						SrcId = data.SrcId,
						ThumbPath = Path.Combine(levelSource.GetImageDirectoryPath(), customBlockSaveItem.FileName),
						SourceType = CustomEditSourceType.Photo
					};
					list.Add(sourceCustomData);
				}
			}
			
			foreach (CustomBlockSaveItem customBlockSaveItem in userList.VoiceBlock.Values)
			{
				ConfigData.CustomEditSourceItemData data = customEditSourceListData.GetCustomDataBySrcId(customBlockSaveItem.SrcId);
				if (data!=null)
				{
					SourceCustomData sourceCustomData = new SourceCustomData()
					{
						SrcId = data.SrcId,
						ThumbPath =  GameConfigData.GetImageRootPath() + Path.Combine(@"thumb",data.Thumb),
						SourceType = CustomEditSourceType.Audio
					};
					list.Add(sourceCustomData);
				}
			}
			return list;
		}

		public void Shake()
		{
			foreach (ResourceCustomItem dragItem  in _itemList)
			{
				// CheckShake runs before swap is allowed; only cells whose image is showing start
				// to shake, and the others just have their rotation reset.
				dragItem.CheckShake();
				dragItem.SetSwap(true);
			}
		}

		
		public void StopShake()
		{
			foreach (ResourceCustomItem dragItem  in _itemList)
			{
				dragItem.StopShake();
				dragItem.SetSwap(false);
			}
		}
	}
}
