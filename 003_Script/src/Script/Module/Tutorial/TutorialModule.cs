/*
 * Tracks a one-time jump and attack tutorial, loaded from local user storage after login. It tells
 * listeners which step to show when a level starts. TutorialEvent carries 0 for the jump step, 1
 * for the attack step and -1 when no step is due. TutorialEndEvent fires once TutorialThis finds
 * nothing left to teach. OnLoginSuccess must run before any method that reads _tutorialData,
 * because the field is null until then.
 */
using System;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.Module.Account;
using Script.Module.UI;

namespace Script.Module.Tutorial
{
    public class TutorialModule : GameModuleBase
    {
        /// <summary>
        /// Persisted flags for completed steps, stored under the "used_one_time_data" key; every
        /// completed step is written back under the same key.
        /// </summary>
        private UsedOneTimeData _tutorialData;
        /// <summary>
        /// True only when the current level has combat entries and the attack step is unfinished;
        /// it gates NeedTutorialAttack.
        /// </summary>
        private bool _needShowAttack;
        public event Action<int> TutorialEvent;
        public event Action TutorialEndEvent;

        protected override void OnInited()
        {
            base.OnInited();
            _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnLoginSuccess;
        }

        private void OnLoginSuccess()
        {
            _tutorialData = LocalStorageManager.GetInstance().GetUserData<UsedOneTimeData>("used_one_time_data");
            // Removing the handler before adding it keeps a single subscription when login
            // succeeds more than once.
            LevelManager.GetInstance().LevelPlayInitedEvent -= OnLevelPlayInited;
            LevelManager.GetInstance().LevelPlayInitedEvent += OnLevelPlayInited;
            if (GetAllTutorialComplete())
            {
                _needShowAttack = false;
            }
        }

        public bool GetAllTutorialComplete()
        {
            return _tutorialData.TutorialJump && _tutorialData.TutorialAttack;
        }

        private void OnLevelPlayInited()
        {
            // The attack step is offered only in levels that contain CombatEntry objects; in any
            // other level the flag keeps its previous value.
            var combatEntityDict = ObjectManager.GetInstance().GetObjectListByType(ObjectType.CombatEntry);
            if (combatEntityDict != null && combatEntityDict.Count > 0)
            {
                _needShowAttack = !_tutorialData.TutorialAttack;
            }
            
            

            // Jump takes priority over attack, so at most one step is announced per level start,
            // for example 0 while the jump flag is still false.
            if (NeedTutorialJump())
            {
                TutorialEvent?.Invoke(0);
                return;
            }

            if (NeedTutorialAttack())
            {
                TutorialEvent?.Invoke(1);
                return;
            }

            TutorialEvent?.Invoke(-1);
        }

        /// <summary>
        /// 引导一个步骤完成
        /// </summary>
        public void TutorialThis(int step)
        {
            // Marks the step done and saves the whole record at once; a step value other than 0 or
            // 1 changes no flag but still saves and re-evaluates.
            if(step == 0) _tutorialData.TutorialJump = true;
            if (step == 1)
            {
                _tutorialData.TutorialAttack = true;
                _needShowAttack = false;
            }

            LocalStorageManager.GetInstance().SaveUserData("used_one_time_data",_tutorialData);
            // With both steps done, or attack done and no combat level pending, this ends the
            // tutorial; otherwise TutorialEvent is raised with 1.
            if (!NeedTutorial())
            {
                TutorialEndEvent?.Invoke();
                return;
            }
            
            TutorialEvent?.Invoke(1);
        }

        public bool NeedTutorialJump()
        {
            return !_tutorialData.TutorialJump;
        }

        public bool NeedTutorialAttack()
        {
            return !_tutorialData.TutorialAttack && _needShowAttack;
        }

        public bool NeedTutorial()
        {
            return NeedTutorialJump() || NeedTutorialAttack();
        }
    }
}
