/*
 * A single selectable slot backed by a child Toggle. It shows the thumbnail of its data and,
 * whenever the toggle changes while data is set, sends a SourceItemClickEvent through the app's UI
 * event center. Empty data disables the toggle, so the slot cannot be picked.
 */
using System.IO;
using Script.Interfaces;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.UILogic.SourceList.Mobile;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.SourceList
{
	public class SourceItem : MonoBehaviour
	{
		private Toggle _selectToggle;
		
		private ISourceDisplayItemData _data;

		public Image Icon;
		
		private void Awake()
		{
			_selectToggle = GetComponentInChildren<Toggle>();
			_selectToggle.onValueChanged.AddListener(OnSelectSource);
		}

		public void SetData(ISourceDisplayItemData itemData)
		{
			_data = itemData;
			// A toggle that is already on raises no change event, so the selection is announced
			// here directly for the new data.
			if (_selectToggle != null && _selectToggle.isOn)
			{
				OnSelectSource(true);
			}
			Refresh();
		}

		public void Clear()
		{
			// The deselect event must go out before _data is cleared, because OnSelectSource
			// ignores calls once _data is null.
			OnSelectSource(false);
			_data = null;
			SetSelect(false);
			Icon.gameObject.SetActive(false);
		}

		private void OnSelectSource(bool isOn)
		{
			if (_data == null)
			{
				return;
			}
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(new SourceItemClickEvent(this, isOn));
		}

		public ISourceDisplayItemData GetData()
		{
			return _data;
		}

		public void SetSelect(bool isSelected)
		{
			if (_selectToggle != null)
			{
				_selectToggle.isOn = isSelected;
			}
		}

		public bool IsSelected()
		{
			return _selectToggle && _selectToggle.isOn;
		}
		
		private void OnEnable()
		{
			// A disabled toggle marks an empty slot; it is briefly enabled so its on state can be
			// cleared, then disabled again.
			if (_selectToggle.enabled)
			{
				return;
			}
			_selectToggle.enabled = true;
			_selectToggle.isOn = false;
			_selectToggle.enabled = false;
		}

		private void Refresh()
		{
			// Id zero means empty; negative ids are treated as items here, and a missing thumbnail
			// file leaves the icon hidden.
			if (_data != null && _data.SrcId != 0)
			{
				if (File.Exists(_data.ThumbPath))
				{
					Sprite sprite = ImageUtil.CreateSprite(File.ReadAllBytes(_data.ThumbPath),Icon.rectTransform.rect);
					Icon.sprite = sprite;
					Icon.gameObject.SetActive(true);
				}
				else
				{
					Icon.gameObject.SetActive(false);
				}
				_selectToggle.enabled = true;
			}
			else
			{
				// isOn is turned off before the toggle is disabled, so an empty slot never stays
				// selected.
				_selectToggle.isOn = false;
				_selectToggle.enabled = false;
				Icon.gameObject.SetActive(false);
			}
		}
	}
}
