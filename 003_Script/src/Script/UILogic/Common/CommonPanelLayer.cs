namespace Script.UILogic.Common
{
    /// <summary>
    /// Canvas layer of a panel; Prompt is LayerTop (4), where Prompt and PromptWaiting show.
    /// </summary>
    public enum CommonPanelLayer
    {
        Prompt = 4,
    }
}
