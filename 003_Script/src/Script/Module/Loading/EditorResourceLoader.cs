/*
 * Shows an editor loading panel under the scene's "Canvas" object, then reports that loading is
 * complete half a second later through the application's coroutine executor. No resources are
 * fetched on this path.
 */
using System.Collections;
using Script.Manager.Game;
using Script.UILogic.Loading;
using UgcCore.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Script.Module.Loading
{
    public class EditorResourceLoader : LoadingManagerBase
    {

        private EditLoadingPanel _panel;
        private ICoroutineExecutor _coroutineExecutor;

        public override void Load()
        {
            // The panel is built once and kept in the field, so later Load calls reuse it.
            if (!_panel)
            {
                var go = UnityEngine.Object.Instantiate(Resources.Load("UIResource/Loading/EditLoadingPanel")) as GameObject;
                _panel = go.GetComponent<EditLoadingPanel>();
                // Passing false keeps the prefab's local layout rather than preserving its world
                // position under the canvas.
                _panel.transform.SetParent(GameObject.Find("Canvas").transform, false);
                _panel.SetManager(this);
            }

            _coroutineExecutor = GameManager.GetInstance().GetApplication().GetCoroutineExecutor();
            _coroutineExecutor.StartCoroutine(LoadComplete());
        }

        IEnumerator LoadComplete()
        {
            yield return new WaitForSeconds(0.5f);
            DispatchLoadingCompleteEvent();
        }
    }
}
