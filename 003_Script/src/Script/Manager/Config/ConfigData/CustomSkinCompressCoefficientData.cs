/*
 * Indexes compression coefficients by size and falls back to the smallest coefficient listed when
 * a size has no entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class CustomSkinCompressCoefficientData : ConfigObject
    {
        public List<CustomSkinCompressCoefficient> datas = new List<CustomSkinCompressCoefficient>();
        private Dictionary<int, CustomSkinCompressCoefficient> dics = new Dictionary<int, CustomSkinCompressCoefficient>();
        /// <summary>
        /// Starts at float.MaxValue, which is what GetCoefficient returns for a missing size if the
        /// list is empty.
        /// </summary>
        private float minCoefficient = float.MaxValue;

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            dics.Clear();
            foreach (var data in datas)
            {
                // For a repeated size only the first entry is kept, though every entry still
                // counts toward the minimum.
                if (!dics.ContainsKey(data.size))
                {
                    dics.Add(data.size, data);
                }

                if (minCoefficient > data.coefficient)
                {
                    minCoefficient = data.coefficient;
                }
            }
        }

        /// <summary>
        /// With entries for size 512 at 0.8 and size 1024 at 0.5, GetCoefficient(2048) returns 0.5.
        /// </summary>
        public float GetCoefficient(int id)
        {
            if (dics.ContainsKey(id))
            {
                return dics[id].coefficient;
            }

            return minCoefficient;
        }
    }
}
