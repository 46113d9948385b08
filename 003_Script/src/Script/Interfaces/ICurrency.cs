using Script.Module.Currency;
using Newtonsoft.Json.Linq;

namespace Script.Interfaces
{
    /// <summary>
    /// Counts are long, not int, so large balances fit without overflow.
    /// </summary>
    public interface ICurrency
    {
        /// <summary>
        /// 获取对象名称
        /// </summary>
        string GetName();

        /// <summary>
        /// 获取货币类型
        /// </summary>
        CurrencyType GetCurrencyType();

        /// <summary>
        /// 获取货币数量
        /// </summary>
        long GetCount();

        /// <summary>
        /// 设置货币数量
        /// </summary>
        void SetCount(long count);
    }
}
