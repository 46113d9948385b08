/*
 * Text component that drives its required Localize component and answers parameter lookups from
 * the pairs passed with the last term that had any.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Common
{
    [RequireComponent(typeof(Localize))]
    [AddComponentMenu("UI/UText", 11)]
    public class UText : Text, ILocalizationParamsManager
    {
        private Localize _localize;
        private Dictionary<string, string> _paramsDictionary;

        public void SetTerm(string term, params string[] termParams)
        {
            if (termParams != null)
            {
                // Parameters come as name, value pairs, so {"count", "3"} maps count to 3; an
                // odd-length list aborts the call without setting the term.
                if (termParams.Length % 2 != 0)
                {
                    return;
                }
                _paramsDictionary = new Dictionary<string, string>();
                for (int i = 0; i < termParams.Length; i = i + 2)
                {
                    _paramsDictionary.Add(termParams[i],termParams[i+1]);
                }
            }
            
            // Awake may not have run yet when SetTerm is called, so the component is fetched on
            // demand.
            if (_localize == null)
            {
                _localize = GetComponent<Localize>();
            }
            
            _localize.SetTerm(term);
        }

        protected override void Awake()
        {
            base.Awake();
            _localize = GetComponent<Localize>();
        }

        public string GetParameterValue(string Param)
        {
            // A name that was not passed returns null.
            _paramsDictionary.TryGetValue(Param,out string value);
            return value;
        }
    }
}
