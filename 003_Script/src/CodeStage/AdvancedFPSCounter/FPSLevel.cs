namespace CodeStage.AdvancedFPSCounter
{
	// use this enum to track FPS performance level
	// e.g to change FPS counter color or react in some way
	public enum FPSLevel : byte
	{
		/// <summary>
		/// Backed by byte; the values run from 0 to 2 in declared order.
		/// </summary>
		Normal,
		Warning,
		Critical
	}
}
