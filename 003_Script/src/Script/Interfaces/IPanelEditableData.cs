namespace Script.Interfaces
{
    /// <summary>
    /// Marks the data an IPanelEditableObject hands to its edit panel and gets back from it.
    /// </summary>
    public interface IPanelEditableData
    {
    }
}
