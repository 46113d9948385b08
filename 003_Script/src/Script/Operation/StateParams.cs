/*
 * Empty abstract base that both StateSelectParams and StateMutiChoiceParams extend.
 */
namespace Script.Operation
{
    public abstract class StateParams
    {
    }
}
