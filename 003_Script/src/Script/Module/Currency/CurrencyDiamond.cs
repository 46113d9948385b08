/*
 * Diamond currency: reports CurrencyType.Diamond and gets its display name by translating the
 * localization key common_diamond.
 */
using I2.Loc;

namespace Script.Module.Currency
{
    public class CurrencyDiamond : CurrencyBase
    {
        public override string GetName()
        {
            return LocalizationManager.GetTranslation("common_diamond");
        }

        public override CurrencyType GetCurrencyType()
        {
            return CurrencyType.Diamond;
        }
    }
}
