/*
 * Coin currency: reports CurrencyType.Coin and gets its display name by translating the
 * localization key common_coin.
 */
using I2.Loc;

namespace Script.Module.Currency
{
    public sealed class CurrencyCoin : CurrencyBase
    {
        public override string GetName()
        {
            return LocalizationManager.GetTranslation("common_coin");
        }

        public override CurrencyType GetCurrencyType()
        {
            return CurrencyType.Coin;
        }
    }
}
