/*
 * Reports a newly located object in the editor, carrying the drawn object and the draw mode it was
 * placed with; the caller supplies the name.
 */
using Script.GameEditor.Operation.Params;
using Script.Interfaces;
using UgcCore.EventCore.EventImplements;

namespace Script.Events.GameEditEvent
{
	public class NewObjectDrawEvent : CommonEvent
	{
		public BlockDrawMode DrawMode;
		public IEditable DrawObject;
		public const string NewObjectLocated = "new_object_located";
		
		
		public NewObjectDrawEvent(string eventName, BlockDrawMode drawMode, IEditable drawObject) : base(eventName)
		{
			DrawMode = drawMode;
			DrawObject = drawObject;
		}
	}
}
