/*
 * Data-free event whose defined name signals a copy and paste action.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events.GameEditEvent
{
	public class CopyPasteEvent : CommonEvent
	{
		public const string CopyPaste = "copy_paste";

		public CopyPasteEvent(string eventName) : base(eventName)
		{
		}
	}
}
