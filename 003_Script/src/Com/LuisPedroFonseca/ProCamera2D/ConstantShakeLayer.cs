/*
 * Holds one serializable shake layer: a frequency Vector2 edited with a min-max slider between
 * 0.001 and 10, and three amplitudes clamped to 0–100 in the inspector.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	[System.Serializable]
	public struct ConstantShakeLayer
	{
		[MinMaxSlider(0.001f, 10f)]
		public Vector2 Frequency;
		
		[Range(0f, 100f)]
		public float AmplitudeHorizontal;

		[Range(0f, 100f)]
		public float AmplitudeVertical;

		[Range(0f, 100f)]
		public float AmplitudeDepth;
	}
}
