using System.IO;
using Script.Manager.Config;
using UnityEngine;

namespace Script.Manager.Game
{
    /// <summary>
    /// The scene's start: points the server addresses at the settings file in StreamingAssets, then starts the game.
    /// </summary>
    public class GameStart : MonoBehaviour
    {
        public const string ConfigFileName = "game_config.json";

        private void Awake()
        {
            var configPath = Path.Combine(Application.streamingAssetsPath, ConfigFileName);
            if (File.Exists(configPath)) GameConfigData.SetConfigData(File.ReadAllText(configPath));
            GameManager.GetInstance().Init();
        }
    }
}
