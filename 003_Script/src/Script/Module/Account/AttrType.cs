/*
 * Two account attribute kinds, Level and Exp, numbered zero and one.
 */
namespace Script.Module.Account
{
    public enum AttrType
    {
        Level,
        Exp,
    }
}
