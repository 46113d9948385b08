/*
 * Keeps static login platform state. Init subscribes OnGameLoaded to the game-loaded event and
 * sets Channel. After the game loads, a coroutine fetches a text list from the configured URL and
 * passes its first two lines to the game config.
 */
using System.Collections;
using UnityEngine.Networking;
using System;

namespace Script.LoginPlatform
{
    public class GamePlatform
    {
        public static bool IsPlatformLogined = false;

        public static int PlatformType = 0;
        public static string SteamUserTicket = "";

        public static uint AppId = 999000;

        public static GamePlatformErrorCode PlatformError = GamePlatformErrorCode.None;

        private static string LoginString;

        public static ChannelData Channel { get; private set; }

        public static void Init()
        {
            Manager.Game.GameManager.GetInstance().GameLoadedEvent += OnGameLoaded;
            ParseChannel();
        }

        private static void OnGameLoaded()
        {
            // The request runs as a coroutine on the application's executor, so the caller does
            // not wait for the response.
            Manager.Game.GameManager.GetInstance().GetApplication().GetCoroutineExecutor().StartCoroutine(RequestThirdPartLoginUrl());
        }

        private static IEnumerator RequestThirdPartLoginUrl()
        {
            UnityWebRequest request = UnityWebRequest.Get(Manager.Config.GameConfigData.GetThirdPartLoginListUrl());

            yield return request.SendWebRequest();

            // Only a non-empty body is used. It is split on '\n', so "a\nb" passes "a" and "b".
            if (request.isDone && !string.IsNullOrEmpty(request.downloadHandler.text))
            {
                string[] arr = request.downloadHandler.text.Split('\n');
                Manager.Config.GameConfigData.SetThirdPartLoginUrl(arr[0], arr[1]);
            }
        }

        private static void ParseChannel()
        {
            Channel = new ChannelData
            {
                Id = 0,
                Name = "test"
            };

            Channel.Id = 1;
            Channel.Name = "sample_channel";
        }

        public static int GetChannelFlag()
        {
            return 0;
        }
    }
}
