/*
 * Serializable pair mapping a size value to its compression coefficient.
 */
namespace Script.Manager.Config.ConfigData
{
    [System.Serializable]
    public class CustomSkinCompressCoefficient
    {
        public int size;
        public float coefficient;
    }
}
