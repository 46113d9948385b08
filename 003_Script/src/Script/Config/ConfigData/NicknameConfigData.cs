/*
 * Builds a random nickname by joining one pick from each of three word lists, in a, b, c order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace Script.Config.ConfigData
{
    public class NicknameConfigData : Manager.Config.ConfigData.ConfigObject
    {
        public List<string> aPart = new List<string>();
        public List<string> bPart = new List<string>();
        public List<string> cPart = new List<string>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so each index stays inside its
        /// list. An empty list adds nothing, and if all three lists are empty the result is an
        /// empty string.
        /// </summary>
        public string GetRandomNickname()
        {
            StringBuilder result = new StringBuilder();

            if (aPart.Count > 0)
            {
                result.Append(aPart[Random.Range(0, aPart.Count)]);
            }

            if (bPart.Count > 0)
            {
                result.Append(bPart[Random.Range(0, bPart.Count)]);
            }

            if (cPart.Count > 0)
            {
                result.Append(cPart[Random.Range(0, cPart.Count)]);
            }

            return result.ToString();
        }
    }
}
