/*
 * Declares six hook contracts for a camera update: a pre-move callback, a post-move callback, and
 * changers or overriders for position delta, position, size delta and size. Each method receives
 * the frame's deltaTime. The value hooks return a replacement for the value passed in. Every
 * interface has its own integer order property with a distinct name, so one class can implement
 * several hooks and keep a separate order for each.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public interface IPreMover
	{
		void PreMove(float deltaTime);

		int PrMOrder { get; set; }
	}

	public interface IPostMover
	{
		void PostMove(float deltaTime);

		int PMOrder { get; set; }
	}

	public interface IPositionDeltaChanger
	{
		Vector3 AdjustDelta(float deltaTime, Vector3 originalDelta);

		int PDCOrder { get; set; }
	}

	public interface IPositionOverrider
	{
		Vector3 OverridePosition(float deltaTime, Vector3 originalPosition);

		int POOrder { get; set; }
	}

	public interface ISizeDeltaChanger
	{
		float AdjustSize(float deltaTime, float originalDelta);

		int SDCOrder { get; set; }
	}

	public interface ISizeOverrider
	{
		float OverrideSize(float deltaTime, float originalSize);

		int SOOrder { get; set; }
	}
}
