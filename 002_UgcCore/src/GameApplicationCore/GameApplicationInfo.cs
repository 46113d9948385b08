/*
 * Scene objects and optional services handed to the GameApplication constructor; a null loader or
 * gesture executor makes GameApplication use its defaults.
 */
using UgcCore.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UgcCore.GameApplicationCore
{
    public class GameApplicationInfo
    {
        public Camera GameCamera;

        public Canvas UiCanvas;

        public Transform Stage;

        public EventSystem EventSystem;
        
        public IResourceLoader GameResourcesLoader;

        public IGestureExecutor GestureExecutor;

        public IGestureHandler GestureHandler;
    }
}
