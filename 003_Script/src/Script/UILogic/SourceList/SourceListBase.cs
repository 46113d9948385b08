/*
 * Base behaviour shared by the source list pages. Init stores the page id and the user's page
 * list, looks up that page's data, the UI event center and the panel controller, then calls Clean
 * and CreateView. Subclasses override CreateView to build their rows. Show and Hide switch the
 * GameObject on or off, then call the OnShow and OnHide hooks. OnItemClick and OnCreateOneItem are
 * empty here for subclasses to fill.
 */
using System.Collections.Generic;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Storage;
using Script.Module.UI;
using UgcCore.UICore;
using UnityEngine;
using ConfigData = Script.Manager.Config.ConfigData;
using UserStorage = Script.Manager.Storage.UserStorage;

namespace Script.UILogic.SourceList
{
	public class SourceListBase : MonoBehaviour
	{
		protected UIEventCenter _uiEventCenter;
		
		public GameObject RowObject;
		
		protected ConfigData.EditSourcePageData _currentData;
		
		protected readonly List<GameObject> _rowItemList = new List<GameObject>();
		
		/// <summary>
		/// Two-level map of drag items; subclasses walk every value of both levels to apply swap,
		/// raycast and shake changes.
		/// </summary>
		protected readonly Dictionary<int, Dictionary<int, ResourceDragItem>> _resourceItemDictionary =
			new Dictionary<int, Dictionary<int, ResourceDragItem>>();
		
		protected EditorPanelController _panelController;
		
		protected UserStorage.EditSourcePageListUserData SourcePageListUserData;

		protected int _pageId;
		
		private void Awake()
		{
			// The template row is hidden; SourceListCustom uses its parent as the root that holds
			// the rows.
			RowObject.SetActive(false);
		}

		public virtual void Init(UserStorage.EditSourcePageListUserData sourcePageListUserData, int pageId)
		{
			_pageId = pageId;
			SourcePageListUserData = sourcePageListUserData;
			_currentData = SourcePageListUserData.GetPageData(_pageId);
			_uiEventCenter = GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter();
			_panelController = GameManager.GetInstance().GetModule<UIModule>().GetPanelController();
			// Clean runs before CreateView, so calling Init again rebuilds the view rather than
			// adding to an old one.
			Clean();
			CreateView();
		}

		protected virtual void CreateView()
		{
			
		}
		
		protected virtual void OnCreateOneItem(ResourceDragItem itemGameObject)
		{
			
		}

		protected virtual void OnItemClick(ResourceDragItem item)
		{
			
		}

		public virtual void Clean()
		{
			foreach (GameObject rowObject in _rowItemList)
			{
				// Destroy takes effect at the end of the frame, so the rows still exist until then
				// even though the list is emptied right away.
				Destroy(rowObject);
			}
			
			_rowItemList.Clear();
			_resourceItemDictionary.Clear();
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
			OnHide();
		}

		public virtual void OnClose()
		{
		}

		protected virtual void OnHide()
		{
		}

		public void Show()
		{
			gameObject.SetActive(true);
			OnShow();
		}

		protected virtual void OnShow()
		{
		}
	}
}
