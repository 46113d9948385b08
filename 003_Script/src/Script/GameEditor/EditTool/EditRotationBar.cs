/*
 * Tappable rotation bar that starts disabled and hidden, switches its capsule collider on and off
 * with the component's enabled state, and raises TapEvent on each tap.
 */
using System;
using Script.GameEditor.EditFingerHandler;
using Script.GameEditor.Operation.State;
using UnityEngine;

namespace Script.GameEditor.EditTool
{
	public class EditRotationBar : TapHandler
	{
		public CapsuleCollider _collider;

		// ******** override ********
		private void Awake()
		{
			// Cached here because OnEnable and OnDisable toggle this collider.
			_collider = GetComponent<CapsuleCollider>();
			enabled = false;
			SetVisible(false);
		}

		public override void OnTap(Vector2 point)
		{
			base.OnTap(point);
			TapEvent?.Invoke();
		}

		// ******** feature ********
		public event Action TapEvent;

		private void OnEnable()
		{
			_collider.enabled = true;
		}

		private void OnDisable()
		{
			_collider.enabled = false;
		}

		public void SetVisible(bool visible)
		{
			GetComponent<MeshRenderer>().enabled = visible;
		}

		/// <summary>
		/// Returns true only while the current edit state is Erase.
		/// </summary>
		public override bool ProcessNext() => GameStateEdit.CurrentState == OperationStateDefine.Erase;
	}
}
