/*
 * Builds masked copies of textures on the CPU. Each result keeps a source pixel where the mask is
 * fully transparent and puts a transparent gray everywhere else. One overload first scales
 * whichever texture differs to the other's size with ScaleTexture. The other overload reads the
 * mask at a pixel offset instead. All methods go pixel by pixel with GetPixel and SetPixel, so the
 * textures must be readable, and each returns a new texture after Apply.
 */
using UnityEngine;
/// <summary>
/// 拍照类
/// </summary>
public class PhotographHander
{
    /// <summary>
    /// 分区渲染 根据透明度分区渲染
    /// </summary>
    /// <param name="orginal">图片1</param>
    /// <param name="maksing">图片2 透明度为0是会被渲染</param>
    public static Texture2D SectionalDrawing(Texture2D orginal, Texture2D maksing, bool baseOnMasking = true)
    {
        //缩放渲染纹理
        if (orginal.width != maksing.width|| orginal.height != maksing.height)
        {
            // Example: original 512×512 and mask 256×256. With baseOnMasking the original is
            // shrunk to 256×256 and so is the result. Otherwise the mask is enlarged to 512×512.
            if (baseOnMasking)
            {
                orginal = ScaleTexture(orginal, maksing.width, maksing.height);
            }
            else
            {
                maksing = ScaleTexture(maksing, orginal.width, orginal.height);
            }
        }
            
        Texture2D result = new Texture2D(orginal.width, orginal.height, orginal.format, false);
        Color maskedColor = new Color(0.5f, 0.5f, 0.5f, 0); 

        //贴图对比
        for (int x = 0; x < orginal.width; x++)
        {
            for (int y = 0; y < orginal.height; y++)
            { 
                // Only an alpha of exactly 0 keeps the source pixel. A mask alpha of 0.01 already
                // yields the gray.
                result.SetPixel(x, y, maksing.GetPixel(x, y).a == 0 ? orginal.GetPixel(x, y) : maskedColor);
            }
        }

        result.Apply();
        return result;
    }

    public static Texture2D SectionalDrawing(Texture2D orginal, Texture2D maksing, Vector2 offset)
    {
        Texture2D result = new Texture2D(orginal.width, orginal.height, orginal.format, false);
        Color maskedColor = new Color(0.5f, 0.5f, 0.5f, 0);

        //贴图对比
        for (int x = 0; x < orginal.width; x++)
        {
            for (int y = 0; y < orginal.height; y++)
            {
                // With offset (10,5), result pixel (0,0) tests mask pixel (10,5). The offset is
                // truncated to int, so 2.7 becomes 2.
                result.SetPixel(x, y, maksing.GetPixel(x+(int)offset.x, y + (int)offset.y).a == 0 ? orginal.GetPixel(x, y) : maskedColor);
            }
        }

        result.Apply();
        return result;
    }

    /// <summary>
    /// 缩放纹理
    /// </summary>
    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        float incX = (1.0f / targetWidth);
        float incY = (1.0f / targetHeight);
        for (int y = 0; y < result.height; ++y)
        {
            for (int x = 0; x < result.width; ++x)
            {
                // Sampling uses u = x/width. A target width of 4 reads u at 0, 0.25, 0.5 and 0.75,
                // blending neighbouring source pixels bilinearly.
                var _color = source.GetPixelBilinear((float)x / result.width, (float)y / result.height);
                result.SetPixel(x, y, _color);
            }
        }
        result.Apply();
        return result;
    }
}
