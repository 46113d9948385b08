/*
 * Game module that registers one coin and one diamond currency on init, keyed by their
 * CurrencyType, and lets callers read, set, add, spend and name them by type. Every write goes
 * through CurrencyBase.SetCount, so each write raises that currency's change event.
 */
using System.Collections.Generic;

namespace Script.Module.Currency
{
    public class CurrencyModule : GameModuleBase
    {
        private Dictionary<CurrencyType, CurrencyBase> _currencyDictionary = new Dictionary<CurrencyType, CurrencyBase>();

        protected override void OnInited()
        {
            base.OnInited();
            InitAllCurrency();
        }

        private void InitAllCurrency()
        {
            Add(new CurrencyCoin());
            Add(new CurrencyDiamond());
        }

        private void Add(CurrencyBase currencyBase)
        {
            // Dictionary.Add throws if two currencies report the same type.
            _currencyDictionary.Add(currencyBase.GetCurrencyType(), currencyBase);
        }

        public CurrencyBase GetCurrency(CurrencyType type)
        {
            // Returns null for an unregistered type; the other methods use the result directly, so
            // they need a registered type.
            _currencyDictionary.TryGetValue(type, out var result);
            return result;
        }

        public void SetCurrency(CurrencyType type, long count)
        {
            GetCurrency(type).SetCount(count);
        }

        public long GetCurrencyCount(CurrencyType type)
        {
            return GetCurrency(type).GetCount();
        }

        public void AddCurrency(CurrencyType type, long deltaCount)
        {
            // The delta is added with no range check, so a negative value lowers the count.
            SetCurrency(type, GetCurrencyCount(type) + deltaCount);
        }

        public bool UseCurrency(CurrencyType type, long deltaCount)
        {
            // Example: with 50 coins, spending 30 leaves 20 and returns true; spending 60 returns
            // false, leaves 50 and raises no event.
            if (!IsCurrencyEnough(type, deltaCount))
            {
                return false;
            }
            SetCurrency(type, GetCurrencyCount(type) - deltaCount);
            return true;
        }

        public bool IsCurrencyEnough(CurrencyType type, long checkCount)
        {
            return GetCurrencyCount(type) >= checkCount;
        }

        public string GetCurrencyName(CurrencyType type)
        {
            return GetCurrency(type).GetName();
        }
    }
}
