/*
 * Tutorial overlay driven by TutorialModule. When the module raises TutorialEvent with a step, the
 * panel shows the jump image for 0 or the attack image for 1 and opens; -1 is ignored. A click on
 * the hot area reports the current step back to the module. It then shows the attack image if the
 * module still needs the attack tutorial, otherwise it hides the panel. Both images start hidden,
 * and the panel uses layer 4.
 */
using Script.Events;
using Script.Interfaces;
using Script.Manager.Object;
using Script.Module.Tutorial;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic
{
    public class TutorialPanel : CommonPanel
    {
        public Image AttackImage;
        public Image JumpImage;
        public GameObject HotArea;

        /// <summary>
        /// Last step received from TutorialEvent, sent back to the module on click.
        /// </summary>
        int _currentStep;
        TutorialModule _tutorialModule;

        protected override void OnInited()
        {
            base.OnInited();
            UIEventTrigger.Get(HotArea).onClick += OnClick;
            AttackImage.gameObject.SetActive(false);
            JumpImage.gameObject.SetActive(false);
            OnModuleInited();
        }

        void OnModuleInited()
        {
            _tutorialModule = _gameManager.GetModule<TutorialModule>();
            _tutorialModule.TutorialEvent += OnTutorial;
        }

        void OnTutorial(int obj)
        {
            if (obj == -1)
            {
                return;
            }
            _currentStep = obj;
            // Step 0 shows only the jump image, step 1 only the attack image, and any other step
            // shows neither but still opens the panel.
            JumpImage.gameObject.SetActive(obj == 0);
            AttackImage.gameObject.SetActive(obj==1);
            Show();
        }

        

        void OnClick(GameObject obj)
        {
            _tutorialModule.TutorialThis(_currentStep);
            if (_tutorialModule.NeedTutorialAttack())
            {
                // The jump image is not turned off here, so after step 0 both images can be
                // visible.
                AttackImage.gameObject.SetActive(true);
            }
            else
            {
                Hide();   
            }
        }

        public override int GetLayerIndex()
        {
            return 4;
        }
    }
}
