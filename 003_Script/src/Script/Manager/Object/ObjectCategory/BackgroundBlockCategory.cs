/*
 * Finds the ColorBlock nearest to the level's born point, searching only at or to its left on x,
 * and tints the scene to that block's colour when play starts. Subscribing to the level manager's
 * events in the constructor ties its lifetime to the level manager. After each tint, a single
 * pending handler re-applies the colour on the next background change and then unsubscribes
 * itself.
 */
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using PhysicsProject;
using UnityEngine;

namespace Script.Manager.Object.ObjectCategory
{
    public class BackgroundBlockCategory : ObjectCategoryBase
    {
        /// <summary>
        /// Set by OnLevelPlayInited and read by ChangeColor, so ChangeColor is only reached after a
        /// block has been chosen.
        /// </summary>
        private ColorBlock _nearestBlock;
        public BackgroundBlockCategory()
        {
            _levelManager.LevelPlayInitedEvent += OnLevelPlayInited;
            _levelManager.LevelEditPlayEvent += OnLevelEditPlay;
        }

        /// <summary>
        /// Only an edit-play start (true) re-runs the search, so the colour matches what normal
        /// play would show.
        /// </summary>
        private void OnLevelEditPlay(bool obj)
        {
            if (obj)
            {
                OnLevelPlayInited();
            }
        }

        private void OnLevelPlayInited()
        {
            // The per-type dictionary is null if no ColorBlock was ever registered, and may be
            // empty if all were removed, so both cases return early.
            var objectList = _objectManager.GetObjectListByType(ObjectType.ColorBlock);
            if (objectList == null)
            {
                return;
            }

            Vector2 bornPoint = LevelManager.GetInstance().GetBornPoint();
            if (objectList.Count <= 0)
            {
                return;
            }

            _nearestBlock = null;
            // Keeps the block with the smallest distance bornPoint.x minus block x among blocks
            // not right of the born point, with ties keeping the first one met. Example: born x =
            // 10 and blocks at 3, 8 and 12 gives 12 skipped, 3 taken first, then 8 replacing it
            // because 2 < 7.
            foreach (EditObject editObject in objectList.Values)
            {
                if (editObject.GetPosition().x>bornPoint.x)
                {
                    continue;
                }

                if (_nearestBlock == null)
                {
                    _nearestBlock = editObject as ColorBlock;
                }

                if (bornPoint.x - _nearestBlock.GetPosition().x <= bornPoint.x - editObject.GetPosition().x)
                {
                    continue;
                }
                
                _nearestBlock = editObject as ColorBlock;
            }

            if (_nearestBlock == null)
            {
                return;
            }
            ChangeColor();
            // Removing before adding keeps exactly one subscription when play is started again
            // before the background changes.
            _levelManager.BackgroundChangedEvent -= OnBackgroundChanged;
            _levelManager.BackgroundChangedEvent += OnBackgroundChanged;
        }

        private void OnBackgroundChanged()
        {
            // Unsubscribes first, so this reapplies the colour once per play start rather than on
            // every later change.
            _levelManager.BackgroundChangedEvent -= OnBackgroundChanged;
            ChangeColor();
        }

        private void ChangeColor()
        {
            ColorBlockData blockData = _nearestBlock.GetData() as ColorBlockData;
            EffectManager.ColorTo(blockData.currentColor, blockData.fadeOutLength);
        }
    }
}
