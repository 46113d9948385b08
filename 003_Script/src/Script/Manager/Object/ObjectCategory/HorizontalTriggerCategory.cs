/*
 * Listens for play starting and ending, both in a full level run and in the editor's test play.
 * Both kinds of start go to PlayInit and both kinds of end go to Quit. PlayInit copies the object
 * manager's horizontal triggers into a local array.
 */
using System;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Interfaces;
using System.Collections.Generic;

namespace Script.Manager.Object.ObjectCategory
{
    public class HorizontalTriggerCategory : ObjectCategoryBase
    {
        private List<IHorizontalTrigger> _tempList;

        public HorizontalTriggerCategory()
        {
            this._levelManager.LevelPlayInitedEvent += this.OnLevelPlay;
            this._levelManager.LevelPlayQuitEvent += this.OnPlayQuit;
            this._levelManager.LevelEditPlayEvent += this.OnEditPlay;
        }

        /// <summary>
        /// The flag is true when editor test play begins and false when it ends.
        /// </summary>
        private void OnEditPlay(bool obj)
        {
            if (obj)
            {
                this.PlayInit();
            }
            else
            {
                this.Quit();
            }
        }

        private void OnPlayQuit()
        {
            this.Quit();
        }

        private void OnLevelPlay()
        {
            this.PlayInit();
        }

        private void PlayInit()
        {
            List<IHorizontalTrigger> horizontalTriggers = this._objectManager.GetHorizontalTriggers();
            IHorizontalTrigger[] items = new IHorizontalTrigger[horizontalTriggers.Count];
            horizontalTriggers.CopyTo(items);
        }

        private void Quit()
        {
        }

    }
}
