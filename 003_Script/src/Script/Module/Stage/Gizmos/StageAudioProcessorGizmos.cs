/*
 * Editor gizmo that exposes the shared AudioProcessor singleton's tap times and offset and shows
 * them as lines. AddGizmosRenderer must run first, because it attaches the GLDraw that ClearLines
 * and Clear rely on; that GLDraw is tinted green and uses the object's transform as it was at that
 * moment.
 */
using System.Collections.Generic;
using PhysicsProject;
using UgcCore.StageCore.Gizmos;
using UnityEngine;

namespace Script.Module.Stage.Gizmos
{

	public class StageAudioProcessorGizmos : StageGizmosBase
	{
		AudioProcessor audioProcessor { get { return AudioProcessor.instance; } }
		
		private GLDraw glDrawer;
		public override string GetGizmosName()
		{
			return "AudioProcess";
		}

		public override void AddGizmosRenderer(GameObject gameObject)
		{
			base.AddGizmosRenderer(gameObject);
			glDrawer = gameObject.AddComponent<GLDraw>();
			glDrawer.SetTransformationMatrix(gameObject.transform.localToWorldMatrix);
			glDrawer.SetColor(Color.green);
		}

		public GLDraw GetGLDrawer()
		{
			return glDrawer;
		}

		public AudioProcessor GetAudioProcessor()
		{
			return audioProcessor;
		}

		public List<float> GetProcessList()
		{
			return audioProcessor.GetTapTimes();
		}

		public long GetTapOffset()
		{
			return audioProcessor.GetOffset();
		}

		public void SetTapOffset(long offset)
		{
			audioProcessor.SetOffset(offset);
		}

		/// <summary>
		/// A null list clears both the drawn lines and the processor's taps. Otherwise the list
		/// replaces the tap times and the processor redraws its own tap lines.
		/// </summary>
		public void ProcessTrack(List<float> processList)
		{
			if (processList == null)
			{
				Clear();
				return;
			}

			audioProcessor.SetTapTimeList(processList);
			DrawLines();
		}

		public void DrawLines()
		{
			audioProcessor.DrawTapLines();
		}

		public void ClearLines()
		{
			var glDrawer = GetGLDrawer();
			glDrawer.Clear();
		}

		public void Clear()
		{
			ClearLines();
			audioProcessor.ClearTaps();
		}
	}
}
