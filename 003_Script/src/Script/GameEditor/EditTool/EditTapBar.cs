/*
 * Tappable bar with a content object: it starts disabled with the content hidden, switches its
 * collider on and off with the component's enabled state, and raises TapEvent on each tap.
 */
using System;
using Script.GameEditor.EditFingerHandler;
using Script.GameEditor.Operation.State;
using UnityEngine;

namespace Script.GameEditor.EditTool
{
	public class EditTapBar : TapHandler
	{
		private Collider _collider;
		public GameObject Content;

		// ******** override ********
		private void Awake()
		{
			// Needs a CapsuleCollider on the same object; OnEnable and OnDisable use this
			// reference.
			_collider = GetComponent<CapsuleCollider>();
			SetContentVisible(false);
			enabled = false;
		}

		public override void OnTap(Vector2 point)
		{
			base.OnTap(point);
			TapEvent?.Invoke();
		}

		// ******** feature ********
		public event Action TapEvent;

		private void OnDestroy()
		{
			// Drops all subscribers when destroyed, so the event keeps no references to them.
			TapEvent = null;
		}

		private void OnEnable()
		{
			_collider.enabled = true;
		}

		private void OnDisable()
		{
			_collider.enabled = false;
		}

		public void SetContentVisible(bool visible)
		{
			Content.SetActive(visible);
		}

		public bool GetContentVisible()
		{
			// Reads activeInHierarchy, so this is false while a parent is inactive, even after
			// SetContentVisible(true).
			return Content.gameObject.activeInHierarchy;
		}
	}
}
