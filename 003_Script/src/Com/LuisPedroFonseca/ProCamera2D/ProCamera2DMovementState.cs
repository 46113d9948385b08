using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>The axis in which ProCamera2D can move</summary>
	public enum MovementAxis
	{
		/// <summary>
		/// XY is 0, the default plane.
		/// </summary>
		XY,
		XZ,
		YZ
	}

	/// <summary>The update type in which ProCamera2D will make the movement calculations</summary>
	public enum UpdateType
	{
		/// <summary>
		/// LateUpdate is 0, so it is the default when nothing is set.
		/// </summary>
		LateUpdate,
		FixedUpdate,
		ManualUpdate
	}

	/// <summary>The content fitter mode</summary>
	public enum ContentFitterMode
	{
		/// <summary>Based on an aspect ratio</summary>
		AspectRatio,
		/// <summary>Based on a fixed width</summary>
		FixedWidth,
		/// <summary>Based on a fixed height</summary>
		FixedHeight
	}
}
