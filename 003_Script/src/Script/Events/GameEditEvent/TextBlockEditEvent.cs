/*
 * Hands text block data between listeners under one of two names, for starting a text block edit
 * or completing it.
 */
using Script.Interfaces;
using UgcCore.EventCore.EventImplements;

namespace Script.Events.GameEditEvent
{
	public class TextBlockEditEvent : CommonEvent
	{
		public const string TextBlockEdit = "text_block_edit";
		public const string TextBlockEditComplete = "text_block_edit_complete";
		public Manager.Object.ObjectData.TextBlockData Data;

		public TextBlockEditEvent(string eventName, Manager.Object.ObjectData.TextBlockData data) : base(eventName)
		{
			Data = data;
		}
	}
}
