/*
 * Wraps one Vector2 start point as a StateParams value.
 */
using UnityEngine;

namespace Script.Operation.Params
{
    public class StateMutiChoiceParams : StateParams
    {
        public Vector2 StartPoint;

        public StateMutiChoiceParams(Vector2 startPoint)
        {
            StartPoint = startPoint;
        }
    }
}
