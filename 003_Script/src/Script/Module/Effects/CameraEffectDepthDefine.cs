/*
 * Three depth layers for camera effects, numbered zero to two with Top at zero.
 */
using UnityEngine;

namespace Script.Module.Effects
{
    /// <summary>
    /// 特效 层级
    /// </summary>
    public enum CameraEffectDepthDefine
    {
        Top = 0,
        ObjectAndDecoration = 1,
        DecorationAndBackground = 2,
    }
}
