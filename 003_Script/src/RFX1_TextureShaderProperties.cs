/// <summary>
/// Names eight texture properties as an enum, valued 0 through 7 in order.
/// </summary>
public enum RFX1_TextureShaderProperties
{
    _MainTex = 0,
    _DistortTex = 1,
    _Mask = 2,
    _Cutout = 3,
    _CutoutTex = 4,
    _Bump = 5,
    _BumpTex = 6,
    _EmissionTex = 7,
}
