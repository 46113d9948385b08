namespace Script.Events
{
    /// <summary>
    /// Share type codes of ShareData.ShareType sent in ShareEventData.Type: 2 is the custom level
    /// share, 3 the endless challenge share.
    /// </summary>
    public enum ShareType
    {
        OnCheckpointComplte = 2,
        OnFail = 3,
    }
}
