/*
 * Declares model kinds, a read-only contract for custom model config items, and custom content
 * kinds. ModelType is serializable, with values 0 to 2.
 */
using Script.Interfaces;
using Newtonsoft.Json.Linq;

namespace Script.Manager.Config.ConfigData
{
    [System.Serializable]
    public enum ModelType
    {
        /// <summary>
        /// 物理模型
        /// </summary>
        Physics = 0,
        /// <summary>
        /// 纯修饰用模型
        /// </summary>
        Decorte = 1,
        // 老魔点游戏与物理无关的boss模型
        Boss = 2,
    }

    /// <summary>
    /// Every member is get-only. Size is a string, while Width, Height, FrameWidth, OffsetX and
    /// OffsetY are ints.
    /// </summary>
    public interface ICustomModelItem
    {
        int ID { get; }
        ModelType Type { get; }
        int RelativeID { get; }
        string IconPath { get; }
        string Size { get; }
        string FramePath { get; }

        string MashPath { get; }

        string MattePath { get; }

        int Width { get; }
        int Height { get; }
        int FrameWidth { get; }

        int OffsetX { get; }

        int OffsetY { get; }

        bool IsAllowUse { get; }

    }

    

    /// <summary>
    /// Three custom kinds, with Other as 0.
    /// </summary>
    public enum CustomType
    {
        Other = 0,
        Image = 1,
        Voice = 2,
    }

}
