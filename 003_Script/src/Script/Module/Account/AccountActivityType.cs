namespace Script.Module.Account
{
    public enum AccountActivityType 
    {
        /// <summary>
        /// Default value, 0, is Activated, so an unset field reads as activated.
        /// </summary>
        Activated, //已激活
        Lock, //锁定
        UnActivated, //未激活
    }
}
