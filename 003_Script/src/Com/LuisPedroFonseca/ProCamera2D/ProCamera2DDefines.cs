using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// Each member's value is its position, so inserting one shifts every later value and changes
	/// what serialized fields mean.
	/// </summary>
	public enum TransitionsFXShaders
	{
		Fade,			//A classic fade into a color
		Circle,			//Camera will focus towards an object, leave it as a hole and fill the rest with a color
		Shutters,		//Camera will shutter up and down, left and right
		Wipe,			//A wipe transition
		Blinds,			//Blind transition
		Texture			//Use any texture as a transition
	}

	public enum TransitionFXDirection
	{
		Horizontal,
		Vertical
	}

	public enum TransitionFXSide
	{
		Left,
		Right,
		Up,
		Down
	}

	public enum AutoScaleMode
	{
		None,
		Floor,
		Ceil,
		Round
	}

	public enum EaseType
	{
		EaseInOut,
		EaseOut,
		EaseIn,
		Linear
	}

	public enum FollowMode
	{
		BothAxis,
		HorizontalAxis,
		VerticalAxis
	}

	public enum TriggerRailsMode
	{
		Disable,
		Enable
	}

	public enum TriggerShape
	{
		CIRCLE,
		RECTANGLE
	}

	/// <summary>
	/// A struct, so copies are independent: changing a copy leaves the original corners unchanged.
	/// </summary>
	public struct RaycastOrigins
	{
		public Vector3 TopRight;
		public Vector3 TopLeft;
		public Vector3 BottomRight;
		public Vector3 BottomLeft;
	}
}
