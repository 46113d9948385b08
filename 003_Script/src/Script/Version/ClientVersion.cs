namespace Script.Version
{
    /// <summary>
    /// The client's own version, "game.feature.inner" as GameVersion.ParseVersion reads it.
    /// </summary>
    public class ClientVersion
    {
        public const string Version = "1.0.0";
    }
}
