/*
 * Serializable object data whose ConfigId simply reports the data's SrcId.
 */
using System;

namespace UgcCore.ObjectCore.Data
{
    [Serializable]
    public class CommonObjectData : CoreObjectData
    {
        public virtual int ConfigId
        {
            get { return SrcId; }
        }
    }
}
