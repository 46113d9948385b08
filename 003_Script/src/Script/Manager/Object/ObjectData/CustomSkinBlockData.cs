/*
 * Gives several kinds of object data a user-chosen image by adding an image path and an image size
 * to each. Each class implements ICustomSkinData with the same get and set methods over these two
 * fields. Each also overrides Size to return the image size, so the image decides the size the
 * object reports. The decorate variant inherits all of this from the block variant.
 */
using System;
using Newtonsoft.Json;
using Script.Interfaces;
using Script.Module.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectData
{
    [Serializable]
    public class CustomSkinRewardBlockData : RewardData,ICustomSkinData
    {
        /// <summary>
        /// ImageSize converts to Vector3 with z of 0, so an image size of (2, 3) reports a Size of
        /// (2, 3, 0).
        /// </summary>
        public override Vector3 Size
        {
            get
            {
                return ImageSize;
            }
            
        }
        /// <summary>
        /// Zero until SetImageSize is called, so Size also reports zero before then.
        /// </summary>
        public Vector2 ImageSize;
        public string ImagePath;
        public string GetImagePath()
        {
            return ImagePath;
        }

        public void SetImagePath(string path)
        {
            ImagePath = path;
        }

        public void SetImageSize(Vector2 size)
        {
            ImageSize = size;
        }
        
    }
    /// <summary>
    /// Same image fields and Size override as the reward variant, on top of the ordinary block
    /// data.
    /// </summary>
    [Serializable]
    public class CustomSkinBlockData : Script.Module.Object.ObjectData.BlockData,ICustomSkinData
    {
        
        /// <summary>
        /// The base block size is replaced by the image size, with z always 0.
        /// </summary>
        public override Vector3 Size
        {
            get
            {
                return ImageSize;
            }
            
        }


        public Vector2 ImageSize;
        public string ImagePath;

        public string GetImagePath()
        {
            return ImagePath;
        }

        public void SetImagePath(string path)
        {
            ImagePath = path;
        }
        public void SetImageSize(Vector2 size)
        {
            ImageSize = size;
        }
    }
    
    /// <summary>
    /// Boss variant: keeps the JSON content and version from its base and adds preset, bullet model
    /// and HP values.
    /// </summary>
    [Serializable]
    public class CustomSkinBossData : BossBlockJsonData, ICustomSkinData
    {
        /// <summary>
        /// Reports the image size with z of 0.
        /// </summary>
        public override Vector3 Size
        {
            get
            {
                return ImageSize;
            }
        }

        public Vector2 ImageSize;
        public string ImagePath;

        public string GetImagePath()
        {
            return ImagePath;
        }

        public void SetImagePath(string path)
        {
            ImagePath = path;
        }
        public void SetImageSize(Vector2 size)
        {
            ImageSize = size;
        }

        /// <summary>
        /// Both indices start at -1 and hp at 0 until they are set.
        /// </summary>
        public int bossPresetIdx = -1;
        public int bulletModelIdx = -1;
        public int hp = 0;
    }
    
    
    /// <summary>
    /// Damage block variant with the same image path and size handling.
    /// </summary>
    [Serializable]
    public class CustomSkinDamageBlockData : Script.Module.Object.ObjectData.DamageBlockData,ICustomSkinData
    {
        public override Vector3 Size
        {
            get
            {
                return ImageSize;
            }
            
        }


        public Vector2 ImageSize;
        public string ImagePath;

        public string GetImagePath()
        {
            return ImagePath;
        }

        public void SetImagePath(string path)
        {
            ImagePath = path;
        }
        public void SetImageSize(Vector2 size)
        {
            ImageSize = size;
        }
    }

    /// <summary>
    /// A second damage block variant with a body identical to the one above.
    /// </summary>
    [Serializable]
    public class CustomSkinDamagerBlockData : Script.Module.Object.ObjectData.DamageBlockData, ICustomSkinData
    {
        public override Vector3 Size
        {
            get
            {
                return ImageSize;
            }
            
        }


        public Vector2 ImageSize;
        public string ImagePath;

        public string GetImagePath()
        {
            return ImagePath;
        }

        public void SetImagePath(string path)
        {
            ImagePath = path;
        }
        public void SetImageSize(Vector2 size)
        {
            ImageSize = size;
        }
    }
    
    /// <summary>
    /// Gets its image fields and Size override unchanged from the block variant.
    /// </summary>
    [Serializable]
    public class CustomSkinDecorateData : CustomSkinBlockData
    {
        
    }

    /// <summary>
    /// Enemy variant with the same image path and size handling.
    /// </summary>
    public class CustomSkinEnemyData : Script.Module.Object.ObjectData.EnemyData, ICustomSkinData
    {
        public override Vector3 Size
        {
            get
            {
                return ImageSize;
            }
            
        }
        public Vector2 ImageSize;
        public string ImagePath;

        public string GetImagePath()
        {
            return ImagePath;
        }

        public void SetImagePath(string path)
        {
            ImagePath = path;
        }

        public void SetImageSize(Vector2 size)
        {
            ImageSize = size;
        }
    }

    /// <summary>
    /// Giant block variant: Size is the image size with z of 0.
    /// </summary>
    public class CustomSkinGiantBlockData : Script.Module.Object.ObjectData.GiantBlockData,ICustomSkinData
    {

        public override Vector3 Size
        {
            get { return ImageSize; }
        }

        public Vector2 ImageSize;
        public string ImagePath;

        public string GetImagePath()
        {
            return ImagePath;
        }

        public void SetImagePath(string path)
        {
            ImagePath = path;
        }

        public void SetImageSize(Vector2 size)
        {
            ImageSize = size;
        }
    }
    
    /// <summary>
    /// Platform variant with the same image path and size handling.
    /// </summary>
    public class CustomSkinPlatformBlockData : PlatformData, ICustomSkinData
    {
        public override Vector3 Size
        {
            get
            {
                return ImageSize;
            }
        }

        public Vector2 ImageSize;
        public string ImagePath;

        public string GetImagePath()
        {
            return ImagePath;
        }

        public void SetImagePath(string path)
        {
            ImagePath = path;
        }

        public void SetImageSize(Vector2 size)
        {
            ImageSize = size;
        }
    }
}
