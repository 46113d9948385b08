namespace Script.Manager.Storage.UserStorage
{
    public class PlayerControlUserData : UserStorageData
    {
        /// <summary>
        /// 0- 老用户模式
        /// 1- 新用户模式
        /// 2- 新用户模式(key区分顺序)
        /// </summary>
        public int Mode = 2;
    }
}
