/*
 * Pairs panel-editable data with a name marking either the start or the completion of a boss edit,
 * so editor parts can exchange it.
 */
using Script.Interfaces;
using UgcCore.EventCore.EventImplements;

namespace Script.Events.GameEditEvent
{
	public class BossEditEvent : CommonEvent
	{
		public const string BossEdit = "boss_edit";
		public const string BossEditComplete = "boss_edit_complete";
		
		public IPanelEditableData Data;
		
		public BossEditEvent(string eventName, IPanelEditableData data) : base(eventName)
		{
			Data = data;
		}
	}
}
