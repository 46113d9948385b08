/*
 * Shows one row of nine source slots. Awake clones the hidden template Item nine times under the
 * template's parent. SetList stores the page, the data, the row and the index to select, then
 * fills every slot from the list. The slot at that index is selected and kept in SelectedItem.
 */
using System.Collections.Generic;
using Script.Interfaces;
using UnityEngine;

namespace Script.UILogic.SourceList
{
	public class SourceDisplayList : MonoBehaviour
	{
		private const int RESOURCE_ROW_MAX = 9;

		public GameObject Item;
		public SourceItem SelectedItem { get; private set; }
		public int Row { get; private set; }

		/// <summary>
		/// -1 matches no slot index in Show, so no slot is selected.
		/// </summary>
		private int _selectIndex = -1;
		
		private List<SourceItem> sourceItems = new List<SourceItem>();
		
		private List<ISourceDisplayItemData> _sourceRowList;

		private bool IsCustom;

		private int _pageId;

		private void Awake()
		{
			Item.gameObject.SetActive(false);
			CreateList();
		}
		
		public void SetList(int pageId, List<ISourceDisplayItemData> list, int row = 0, int index = -1)
		{
			_pageId = pageId;
			_sourceRowList = list;
			_selectIndex = index;
			Row = row;
			Show();
		}

		public int GetPageId()
		{
			return _pageId;
		}
		

		private void Show()
		{
			for (int i = 0; i < RESOURCE_ROW_MAX; i++)
			{
				bool select = _selectIndex == i;
				// Show indexes all nine clones, so CreateList must have run in Awake first; with a
				// four-item list, slots 4 to 8 get null data and show as empty.
				sourceItems[i].SetData(i < _sourceRowList.Count ? _sourceRowList[i] : null);
				sourceItems[i].SetSelect(select);
				if (select)
				{
					SelectedItem = sourceItems[i];
				}
			}
		}

		public void Clear()
		{
			foreach (SourceItem sourceItem in sourceItems)
			{
				sourceItem.Clear();
			}
		}

		private void CreateList()
		{
			for (int i = 0; i < RESOURCE_ROW_MAX; i++)
			{
				GameObject itemGameObject = Instantiate(Item);
				itemGameObject.SetActive(true);
				itemGameObject.transform.SetParent(Item.transform.parent, false);
				
				sourceItems.Add(itemGameObject.GetComponent<SourceItem>());
				sourceItems[i].SetSelect(false);
			}
		}
	}
}
