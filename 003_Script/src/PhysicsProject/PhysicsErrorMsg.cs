/*
 * Holds fixed message texts for missing or empty gun, shot pattern, bullet prefab and boss
 * configuration data, each pointing to the settings or data file to check.
 */
namespace PhysicsProject
{
    public class PhysicsErrorMsg
    {
        public const string kGunIsMissing = "Gun setting is null";
        public const string kShotPatternIsNull = "Shot pattern is null, check your gun setting file.";
        public const string kBulletPrefabIsNull = "Bullet prefab is null, check your shot setting file.";
        public const string kShotPatternListIsEmpty = "Shot pattern list is empty, check your gun setting file.";
        public const string kMissingBossConfig = "Can't get boss config file, check the boss_list_data file.";
    }
}
