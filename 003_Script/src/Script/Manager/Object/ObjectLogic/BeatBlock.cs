/*
 * A block with a separately positioned "target" child, placed at the block position plus the
 * data's offset and offsetY. In play, an added PhysicsItemBeatBlock runs, and the fixed-step count
 * at its activation is recorded. In edit, a handle icon is shown and a cyan vertical guide line
 * through the target is drawn only while the block is selected. Revive and restore calls restart
 * the physics component rather than keeping its state.
 */
using Script.GameLogic;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Module.Object.ObjectData;
using Script.Module.Storage.UserStorage;
using Script.Manager.Level;
using Script.Manager.Storage;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
	public class BeatBlock : CollidableObject ,IRestorable, IPanelEditableObject, IReviveRestore
	{
		private readonly BeatData _beatData;
		private UnityEngine.Vector3 _originPosition;
		private Transform _target;
		private PhysicsProject.GLDraw _glDraw;
		private PhysicsItemBeatBlock _physicsItemBeatBlock;
		private GameObject _handleIcon;
		private int _triggeredFrame;

		public BeatBlock(BeatData objectData) : base(objectData)
		{
			this._beatData = objectData;
		}

		protected override void ContentUpdated()
		{
			base.ContentUpdated();

			// The content must contain children named "target" and "handle_icon", or these lookups
			// fail.
			_target = _content.transform.Find("target").transform;
			_handleIcon = _content.transform.Find("handle_icon").gameObject;
			_physicsItemBeatBlock = _container.gameObject.AddComponent<PhysicsItemBeatBlock>();
			_physicsItemBeatBlock.Init(this);
			// The physics component stays off until play, so it does nothing while the level is
			// being edited.
			_physicsItemBeatBlock.enabled = false;
			_physicsItemBeatBlock.SetTarget(_target);
			_physicsItemBeatBlock.onActivate += HandleOnActivate;
		}

		private void HandleOnActivate()
		{
			// Fixed-update count since the level started, read back by GetTriggeredFrame.
			_triggeredFrame = LevelTime.GetFixedCountSinceStart();
		}

		protected override void EnterPlayState()
		{
			base.EnterPlayState();
			_physicsItemBeatBlock.enabled = true;
			_handleIcon.SetActive(false);
		}

		protected override void EnterEditPlayState()
		{
			base.EnterEditPlayState();
			_handleIcon.SetActive(false);
		}

		protected override void EnterEditState()
		{
			base.EnterEditState();
			_physicsItemBeatBlock.enabled = false;
			// A render queue of 4000 is Unity's overlay range, so the icon draws after ordinary
			// scene geometry.
			_handleIcon.GetComponent<MeshRenderer>().material.renderQueue = 4000;

			SettingUserData settingUserData =
				LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data");
			// The icon's object is always activated in edit. The user setting only decides whether
			// its renderer draws.
			_handleIcon.GetComponent<MeshRenderer>().enabled = settingUserData.isSignToggleOn;
			
			_handleIcon.SetActive(true);

			// The guide line is built once and reused on later entries to edit. It is a vertical
			// segment from y -100 to 100 at z -1, relative to the target, and stays hidden until
			// selection.
			if (_glDraw == null)
			{
				_glDraw = _container.gameObject.AddComponent<PhysicsProject.GLDraw>();
				_glDraw.SetColor(Color.cyan);
				_glDraw.SetTarget(_target);
				_glDraw.SetVisible(false);
				var points = new System.Collections.Generic.List<UnityEngine.Vector3>
				{
					new UnityEngine.Vector3(0f, -100, -1),
					new UnityEngine.Vector3(0f, 100, -1)
				};
				_glDraw.SetPoints(points);
			}
		}

		protected override void OnLocated()
		{
			base.OnLocated();
			// For example, a block at (5, 3, 0) with offset 2 and offsetY -1 puts the target at
			// (7, 2, 0). The unshifted position is kept as the origin for edit data.
			_originPosition = _container.transform.position;
			var position = _container.transform.position;
			position.x += _beatData.offset;
			position.y += _beatData.offsetY;
			_target.position = position;
		}

		protected override void OnSelected()
		{
			base.OnSelected();
			_glDraw.SetVisible(IsSelected);
		}

		public void RestoreToEdit()
		{
			_physicsItemBeatBlock.enabled = false;
		}

		public void RestoreToPlay()
		{
			// Turning the component off and on runs its disable and enable callbacks, restarting
			// it from a clean state.
			_physicsItemBeatBlock.enabled = false;
			_physicsItemBeatBlock.enabled = true;
		}

		protected override bool NeedCreateCollider()
		{
			return false;
		}

		/// <summary>
		/// Returns a new object each call that holds the live target transform, the origin position
		/// and the block's own BeatData.
		/// </summary>
		public IPanelEditableData GetEditData()
		{
			return new PhysicsProject.Scripts.HandlePositionEditData
			{
				Target = _target,
				OriginPos = _originPosition,
				BeatData = _beatData
			};
		}

		public void EditComplete(IPanelEditableData panelEditableData)
		{
		}

		public int GetTriggeredFrame()
		{
			return _triggeredFrame;
		}
	}
}
