/// <summary>
/// Limits of the custom block edit panel.
/// </summary>
public class EditCustomBlockPanel
{
    /// <summary>
    /// Top of the blink brightness sliders: the HSV value range ends at 1.
    /// </summary>
    public const float MaxValue = 1f;
}
