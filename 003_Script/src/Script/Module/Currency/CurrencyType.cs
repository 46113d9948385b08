namespace Script.Module.Currency
{
    /// <summary>
    /// 货币类型
    /// </summary>
    public enum CurrencyType
    {
        /// <summary>
        /// Starts at 1, so a default (0) value is no currency.
        /// </summary>
        Diamond = 1, //钻石
        Coin = 2, //金币
    }
}
