/*
 * Stage object that loads a background by source id into the Background container at layer -1 and
 * remembers its initial tint. The tint comes from a BackgroundController on the loaded content, or
 * is white when there is none.
 */
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.Module.Stage.StageBackground
{
	public class Background : CoreObject
	{

		protected Color _initColor;

		public Background(int srcId) : base(new CommonObjectData())
		{
			_objectData.SrcId = srcId;
		}

		protected override string GetContainerName()
		{
			return "Background";
		}

		protected override void ContentUpdated()
		{
			base.ContentUpdated();
			var controller = _content.GetComponent<BackgroundController>();
			_initColor = controller ? controller.InitColor : Color.white;
		}

		public override int GetLayerIndex()
		{
			return -1;
		}

		public Color GetBackgroundInitColor ()
		{
			return _initColor;
		}
	}
}
