/*
 * Names a panel being shown or hidden and carries the panel itself, so listeners know which one
 * changed.
 */
using Script.UILogic.Common;
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
	public class PanelShowHideEvent : CommonEvent
	{
		public const string ShowPanel = "show_panel";
		public const string HidePanel = "hide_panel";
		public CommonPanel TargetPanel;

		public PanelShowHideEvent(string eventName, CommonPanel targetPanel) : base(eventName)
		{
			TargetPanel = targetPanel;
		}
	}
}
