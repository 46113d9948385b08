using Script.Manager.Config.ConfigData;
using UnityEngine;

namespace Script.Config.ConfigData
{
    /// <summary>
    /// 公共对象表
    /// </summary>
    public class CommonObjectConfigData : ConfigObject
    {


    }
}
