/*
 * Static editor helpers that create, move and remove level objects through the object manager and
 * holder, keep the current selection and a clipboard, and track whether the level was modified.
 * Init must run first, because moves, location updates and removals use the stored application.
 * Moves, removals, pastes, deletes and background changes set IsLevelModified, while SaveLevel and
 * the level manager's quit-edit event clear it. After moves, location updates and removals, the
 * column count is recomputed from the right edge of the object's view rectangle.
 */
using System.Collections.Generic;
using System.Linq;
using Script.Interfaces;
using Script.Manager;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.GameEditor.EditorAction
{
	public class EditAction
	{
		public static bool IsLevelModified { get; private set; }

		private static GameApplication _gameApplication;
		private static List<EditObject> _selectObjects = new List<EditObject>(); // selected objects
		private static List<EditObject> _clipboardObjects = new List<EditObject>();

		public static void Init(GameApplication application)
		{
			_gameApplication = application;
			// The handler clears the modified flag whenever level editing is quit.
			LevelManager.GetInstance().LevelEditQuitEvent += OnQuitEditLevel;
		}

		private static void OnQuitEditLevel()
		{
			IsLevelModified = false;
		}

		public static EditObject CreateObject(int srcId, Vector3 position)
		{
			return ObjectManager.GetInstance().CreateObject(srcId, position);
		}

		public static EditObject CreateObject(int srcId, EditObjectData data)
		{
			return ObjectManager.GetInstance().CreateObject(srcId, data);
		}

		public static void SaveLevel()
		{
			IsLevelModified = false;
		}

		public static void RemoveObject(CoreObject coreObject)
		{
			if (coreObject == null)
				return;
			if (coreObject is EditStartPoint)    //起点不能被删除
				return;
			
			// Objects that pass both checks mark the level modified before removal, so a skipped
			// start point leaves the flag alone.
			IsLevelModified = true;
			ObjectManager.GetInstance().RemoveObject(coreObject);
			// Removal passes forceSet true; moves and location updates leave it false.
			CheckRightLimitColumn(coreObject, true);
		}

		public static void RemoveObjects(List<CoreObject> coreObjects)
		{
			if (coreObjects == null)
				return;

			foreach (var coreObject in coreObjects)
			{
				RemoveObject(coreObject);
			}

			// Set for any non-null list, even an empty one or one holding only skipped objects.
			IsLevelModified = true;
		}

		public static void MoveObject(CoreObject coreObject, Vector3 newPosition)
		{
			IsLevelModified = true;
			_gameApplication.ObjectHolder.UpdateLocation(coreObject, newPosition);
			CheckRightLimitColumn(coreObject);
		}

		public static void UpdateLocation(CoreObject coreObject)
		{
			// Unlike MoveObject, this leaves IsLevelModified unchanged.
			_gameApplication.ObjectHolder.UpdateLocation(coreObject);
			CheckRightLimitColumn(coreObject);
		}

		private static void CheckRightLimitColumn(CoreObject coreObject, bool forceSet = false)
		{
			// Takes the top-right corner of the object's view rectangle, converts it to a grid
			// point and truncates x to an int; for example, x 12.7 gives column 12.
			var gridPoint = _gameApplication.AppStage.GetGridPositionAtPosition(coreObject.GetViewRect().max);
			LevelManager.GetInstance().SetColumnCount((int)gridPoint.x, forceSet);
		}

		public static void SelectObject(List<EditObject> objectList)
		{
			// Keeps the caller's list itself as the selection, so DeleteBlock and ClearSelect
			// later clear that list too; the clipboard gets its own list holding the same objects.
			_selectObjects = objectList;
			var array = new EditObject[objectList.Count];
			objectList.CopyTo(array);
			_clipboardObjects = array.ToList();
		}

		public static void SelectObject(EditObject selectObject)
		{
			// Leaves one object in both lists, reusing the current list instances.
			_selectObjects.Clear();
			_selectObjects.Add(selectObject);
			_clipboardObjects.Clear();
			_clipboardObjects.Add(selectObject);
		}

		public static List<IEditable> Paste()
		{
			// Set even when the clipboard is empty and nothing gets copied.
			IsLevelModified = true;
			var copiedObjects = new List<IEditable>();
			foreach (var item in _clipboardObjects)
			{
				var copyItem = item.Copy();
				// A copy that fails this check is skipped, so the result can be shorter than the
				// clipboard.
				if (copyItem)
					copiedObjects.Add(copyItem);
			}

			return copiedObjects;
		}

		public static void DeleteBlock()
		{
			if (_selectObjects == null)
				return;

			IsLevelModified = true;
			// Each object goes through RemoveObject, so nulls and the start point are skipped
			// while the rest also update the column count.
			foreach (var eObj in _selectObjects)
				RemoveObject(eObj);
			_selectObjects.Clear();
			_clipboardObjects.Clear();
		}

		public static void ChangeBackground(int backgroundId)
		{
			IsLevelModified = true;
		
		}

		public static void ClearSelect()
		{
			// Only the selection is emptied; the clipboard keeps its objects for later pastes.
			_selectObjects.Clear();
		}

		public static void ClearAll()
		{
			_selectObjects.Clear();
			_clipboardObjects.Clear();
		}

		public static List<EditObject> GetSelectObjects()
		{
			// Returns the live list, not a copy, so a caller that changes it changes the
			// selection.
			return _selectObjects;
		}

		public static List<EditObject> GetClipBoardObjects()
		{
			// Returns the live list, so a caller that changes it changes what Paste copies.
			return _clipboardObjects;
		}
	}
}
