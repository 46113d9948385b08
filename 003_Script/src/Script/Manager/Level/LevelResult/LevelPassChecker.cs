/*
 * Picks the pass checker for the current level mode: parkour, free or shooter. Any other mode
 * gives null, so the caller must handle a missing checker.
 */
using Script.Manager.Level.LevelPlayTrick;

namespace Script.Manager.Level.LevelResult
{
    public class LevelPassChecker
    {
        public static LevelPassCheckerBase CreateLevelChecker(LevelPlayNormalTrick trick)
        {
            LevelMode mode = LevelManager.GetInstance().GetLevelMode();
            switch (mode)
            {
                case LevelMode.Parkour:
                    return new LevelParkourModeChecker(trick);
                case LevelMode.Free:
                    return new LevelFreeModeChecker(trick); 
                case LevelMode.Shooter:
                    return new LevelShooterModeChecker(trick);
            }

            return null;
        }
    }
}
