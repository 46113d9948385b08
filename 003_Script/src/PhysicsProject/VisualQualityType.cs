namespace PhysicsProject
{
    /// <summary>
    /// QualitySettings level stored by GameSetting.VisualQuality; Low is level 0.
    /// </summary>
    public enum VisualQualityType
    {
        Low = 0,
    }
}
