/*
 * Persists one-time flags, each false until set and saved.
 */
namespace Script.Manager.Storage.UserStorage
{
    public class UsedOneTimeData : UserStorageData
    {
        public bool IsMusicUploadAgree;
        public bool TutorialJump;
        public bool TutorialAttack;
    }
}
