namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Anchor for the counter, counter initial position will be sticked to this corner of the screen with specified offset.
	/// </summary>
	public enum LabelAnchor : byte
	{
		/// <summary>
		/// Upper left corner of the screen
		/// </summary>
		UpperLeft,
		/// <summary>
		/// Upper right corner of the screen
		/// </summary>
		UpperRight,
		/// <summary>
		/// Lower left corner of the screen
		/// </summary>
		LowerLeft,
		/// <summary>
		/// Lower right corner of the screen
		/// </summary>
		LowerRight,
		/// <summary>
		/// Upper center of the screen
		/// </summary>
		UpperCenter,
		/// <summary>
		/// Lower center of the screen
		/// </summary>
		LowerCenter
	}
}
