/*
 * Spring block data sized by a custom skin image. The ICustomSkinData methods set the image path
 * and size, and Size reports that stored image size.
 */
using UnityEngine;
using Script.Module.Object;
using Script.Module.Object.ObjectData;
using Script.Interfaces;

public class CustomSkinSpringBlockData: SpringData, ICustomSkinData
{
    public Vector2 ImageSize;
    public string ImagePath;

    public override Vector3 Size
    {
        // The Vector2 converts implicitly to a Vector3 with z set to 0, so (2, 3) gives (2, 3, 0).
        get => ImageSize;
    }

    public string GetImagePath()
    {
        return ImagePath;
    }

    public void SetImagePath(string path)
    {
        this.ImagePath = path;
    }

    public void SetImageSize(Vector2 size)
    {
        this.ImageSize = size;
    }
}
