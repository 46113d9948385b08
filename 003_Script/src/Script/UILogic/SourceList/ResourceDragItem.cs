/*
 * A grid cell that shows a resource thumbnail, reports clicks and, while swapping is allowed, lets
 * the user drag its image onto another cell. SetData stores the item, redraws the thumbnail and
 * puts a dragged image back in place. OnBeginDrag lifts the image onto the top of the app canvas.
 * OnDrag moves it with the pointer. OnEndDrag asks the canvas which cell is under the pointer,
 * raises SwapEvent with both cells, then restores the image and its shake state. bSelect and bDrop
 * carry state from one drag callback to the next.
 */
using System;
using System.IO;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Module.Resource;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Script.UILogic.SourceList
{
	public class ResourceDragItem : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IDropHandler
	{
		public Image DragImage;
		public Image bg;

		public ISourceDisplayItemData ItemData { get; protected set; }


		public event Action<ResourceDragItem> ClickEvent;
		public event Action<ResourceDragItem, ResourceDragItem> SwapEvent;

		public Vector2 GridPosition { get; protected set; }

		protected bool bSelect;
		protected bool bDrop;

		public Animator animator;

		protected Vector2 startPos;

		protected bool _canSwap;

		/// <summary>
		/// Backing value for the write-only RaycastTarget property, which also sets whether the
		/// background image receives pointer hits.
		/// </summary>
		private bool raycastTarget;

		public bool RaycastTarget
		{
			set
			{
				raycastTarget = value;
				bg.raycastTarget = raycastTarget;
			}
		}
		
		private void Awake()
		{
			Init();
		}

		protected virtual void Init()
		{
			UgcCore.EventCore.UIEventTrigger.Get(this.gameObject).onClick = OnClickItem;
			if (DragImage != null)
			{
				// The image's starting anchored position is captured once here, so ResetImage can
				// return it after a drag.
				startPos = DragImage.rectTransform.anchoredPosition;
			}
		}
		public void SetPosition(int row, int column)
		{
			GridPosition = new Vector2(row, column);
		}
		
		public void SetData(ISourceDisplayItemData itemData)
		{
			this.ItemData = itemData;
			UpdateView();
			ResetImage();
		}

		public void SetSwap(bool value)
		{
			_canSwap = value;
		}

		private void ResetImage()
		{
			// bDrop is set only in OnBeginDrag, so the image is only reparented back after a drag
			// actually lifted it.
			if (bDrop)
			{
				bDrop = false;
				DragImage.transform.SetParent(transform);
				DragImage.rectTransform.anchoredPosition = startPos;
				DragImage.GetComponent<Image>().raycastTarget = true;
			}
		}

		public void CheckShake()
		{
			if (DragImage.IsActive())
			{
				Shake();
			}
			else
			{
				StopShake();
			}
		}
		
		private void Shake()
		{
			DragImage.transform.localRotation = Quaternion.identity;
			// Each cell starts the clip at a random time between 0 and 0.5 seconds, so
			// neighbouring cells do not shake in step.
			animator.PlayInFixedTime("shake",-1,UnityEngine.Random.Range(0.0f, 0.5f));
			animator.SetBool("stop",false);
		}


		public void StopShake()
		{
			if (DragImage.IsActive())
			{
				animator.SetBool("stop",true);
			}
			DragImage.transform.localRotation = Quaternion.identity;
		}
		
		protected virtual void OnClickItem(GameObject obj)
		{
			// In swap mode a press is part of a drag, and bSelect is true while a drag is running,
			// so neither case counts as a click.
			if (_canSwap)
			{
				return;
			}
			if (bSelect)
			{
				return;
			}
			ClickEvent?.Invoke(this);
		}

		public void Reset()
		{
			SetData(null);
		}

		protected virtual void UpdateView()
		{
			if (!DragImage)
			{
				return;
			}

			// A SrcId of zero or below counts as an empty slot, and so does a thumbnail path with
			// no file behind it; both hide the image.
			if (ItemData == null || ItemData.SrcId <= 0)
			{
				DragImage.gameObject.SetActive(false);
				return;
			}

			if (!File.Exists(ItemData.ThumbPath))
			{
				DragImage.gameObject.SetActive(false);
				return;
			}

			DragImage.gameObject.SetActive(true);
			Sprite sprite = ResourceModule.CreateUISprite(ItemData.ThumbPath, DragImage.rectTransform.rect);
			DragImage.sprite = sprite;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (DragImage != null&&_canSwap)
			{
				Vector3 point;
				// The screen point is projected onto the plane of the image's current parent,
				// which is the app canvas after OnBeginDrag.
				RectTransformUtility.ScreenPointToWorldPointInRectangle(DragImage.transform.parent as RectTransform,
					eventData.position,
					eventData.pressEventCamera, out point);
				DragImage.rectTransform.position = point;
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (DragImage == null||ItemData==null||!_canSwap)
			{
				return;
			}
			bSelect = true;
			bDrop = true;
			DragImage.transform.SetParent(GameManager.GetInstance().GetApplication().AppUiCanvas.GetCanvas().gameObject.transform);
			DragImage.transform.SetAsLastSibling();
			// With its own raycast off, the lifted image no longer blocks the pointer, so
			// GetHoverUi in OnEndDrag can find the cell underneath.
			DragImage.GetComponent<Image>().raycastTarget = false;
			StopShake();
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (DragImage == null||ItemData==null)
			{
				return;
			}
			// bSelect is cleared before the swap check, so clicks work again even if swap mode was
			// switched off during the drag.
			bSelect = false;
			if (!_canSwap)
			{
				return;
			}
			ResourceDragItem dragItem = GameManager.GetInstance().GetApplication().AppUiCanvas.GetHoverUi<ResourceDragItem>(eventData);
			if (dragItem!=null)
			{
				SwapEvent?.Invoke(this,dragItem);
			}
			ResetImage();
			CheckShake();
		}

		public void OnDrop(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Clearing both events drops every subscriber reference when the cell is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			ClickEvent = null;
			SwapEvent = null;
		}
	}
}
