/*
 * Holds a single special source id, valued 9999.
 */
using System;

namespace Script.Manager.Object
{
    public enum ObjectSpecialSrcId
    {
        /// <summary>
        /// 组合物体的Id，因为组合物体实质上是多组合在一起的，没有实际的配置文件
        /// </summary>
        GroupBlockSrcId = 9999
    }
}
