/*
 * Checks GameApplication.InitConfig on a fresh player state. It must refuse null and leave input
 * absent beforehand. The first valid config must create the camera, stage, UI canvas and audio. A
 * second call must change nothing and raise ConfigInited only once. The host object must also pass
 * Unity's pause message on as ApplicationPauseEvent.
 */
using System;
using UgcCore.GameApplicationCore;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Player")]
    public class ApplicationTests
    {
        [Fact]
        public void InitConfigCreatesTheModulesOnceAndRefusesNull()
        {
            Apps.Reset();
            var app = new GameApplication(new GameApplicationInfo());
            int raised = 0;
            app.ConfigInited += () => raised++;
            var config = Apps.Config();

            Assert.Throws<ArgumentNullException>(() => app.InitConfig(null));
            // Input exists only after InitConfig.
            Assert.Throws<NullReferenceException>(() => app.SetGestureEnabled(true));
            Assert.Null(app.AppCamera);
            app.InitConfig(config);
            var camera = app.AppCamera;
            // A second, different config is passed to check that the first config and camera stay
            // in place.
            app.InitConfig(Apps.Config());

            Assert.Equal(1, raised);
            Assert.Same(config, app.GameApplicationConfig);
            Assert.Same(camera, app.AppCamera);
            Assert.NotNull(app.AppStage);
            Assert.NotNull(app.AppUiCanvas);
            Assert.NotNull(app.AppAudio);
            // Only one camera exists in the scene after both calls.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Camera>());
            // The host object passes Unity's lifecycle messages on.
            bool paused = false;
            app.ApplicationPauseEvent += p => paused = p;
            GameObject.Find("GameApplication").SendMessage("OnApplicationPause", true);
            Assert.True(paused);
        }
    }
}
