namespace CodeStage.AdvancedFPSCounter
{
	// available FPS counter state modes
	public enum OperationMode : byte
	{
		/// <summary>
		/// Hidden and inactive.
		/// </summary>
		Disabled,
		/// <summary>
		/// Hidden, but still tracks FPS to GC peak and data saving options.
		/// </summary>
		Background,
		/// <summary>
		/// Fully enhanced operational mode.
		/// </summary>
		Normal
	}
}
