/*
 * Two custom-skin contracts. The first is a block that accepts custom data, reloads its skin by an
 * optional image name and exposes its SpriteRenderer. The second holds an image path and size,
 * which reads as a Vector3 but is set from a Vector2.
 */
using Script.Config.ConfigData;
using Script.Interfaces;
using UnityEngine;

namespace Script.Interfaces
{
    /// <summary>
    /// 可自定义皮肤的物体
    /// </summary>
    public interface ICustomSkinBlock
    {
        void SetCustomData(object customParam);

        void ReloadCustomSkin(string imageName = "");

        string GetSkinFullName();

        SpriteRenderer GetRenderer();
    }

    /// <summary>
    /// 可自定义皮肤接口数据
    /// </summary>
    public interface ICustomSkinData
    {
        string GetImagePath();

        void SetImagePath(string path);

        Vector3 Size { get; }

        void SetImageSize(Vector2 size);
    }
}
