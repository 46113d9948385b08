/*
 * Abstract currency that stores a long count and raises CurrencyChangedEvent with itself on every
 * SetCount, even when the new value equals the old one.
 */
using System;
using Script.Interfaces;

namespace Script.Module.Currency
{
    public abstract class CurrencyBase : ICurrency
    {
        public abstract string GetName();
        public abstract CurrencyType GetCurrencyType();

        private long _count;

        public event Action<CurrencyBase> CurrencyChangedEvent;

        public long GetCount()
        {
            return _count;
        }

        public void SetCount(long count)
        {
            _count = count;
            CurrencyChangedEvent?.Invoke(this);
        }
        
    }
}
