namespace Script.Events
{
    /// <summary>
    /// Share type code of a scene that takes its share reward itself; ShareRewardPanel shows no
    /// reward for it.
    /// </summary>
    public enum ShareEventScene
    {
        DailyStage = 10,
    }
}
