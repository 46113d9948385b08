/*
 * Base class for game UI behaviours. During OnInited it caches the game manager, its application
 * and the UIModule's panel controller, so subclasses can use them after calling base.OnInited.
 */
using Script.Manager.Game;
using UgcCore.GameApplicationCore;
using UgcCore.UICore;

namespace Script.Module.UI
{
    public abstract class GameUIMono : UIMonoBehaviour
    {
        protected GameManager _gameManager;
        protected GameApplication _gameApplication;
        protected EditorPanelController _panelController;

        protected override void OnInited()
        {
            base.OnInited();
            _gameManager = GameManager.GetInstance();
            _gameApplication = _gameManager.GetApplication();
            _panelController = _gameManager.GetModule<UIModule>().GetPanelController();
        }
    }
}
