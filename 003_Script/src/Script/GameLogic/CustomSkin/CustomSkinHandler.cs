/*
 * Applies a user-chosen image to a block's sprite renderer. The constructor picks how an image
 * name becomes a file path, based on the current game state. LoadCustomSkin reads the block data's
 * image name and size, builds the sprite and raises SkinLoadedEvent on success. ReloadCustomSkin
 * and SetCustomData update the block data first, then reload.
 */
using System;
using System.IO;
using Script.GameEditor.Operation.Params.CustomParams;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Level;
using Script.Manager.Storage;
using Script.Module.Resource;
using UnityEngine;

namespace Script.GameLogic.CustomSkin
{
    public class CustomSkinHandler
    {
        ICustomSkinBlock _block;
        ICustomSkinData _blockData;

        public event Action SkinLoadedEvent;
        
        public Func<string, string> GetImagePathFunc;

        public CustomSkinHandler(ICustomSkinBlock block, ICustomSkinData blockData)
        {
            _block = block;
            _blockData = blockData;
            GameStateDefine state = GameManager.GetInstance().GetCurrentState();
            // In the editor and in edit play, images resolve through the user's local storage; in
            // any other state they resolve through a LevelSourceHandler built with an empty
            // string.
            if (state == GameStateDefine.Edit || state == GameStateDefine.EditPlay)
            {
                GetImagePathFunc = LocalStorageManager.GetInstance().GetUserImagePath;
            }
            else
            {
                GetImagePathFunc = new LevelSourceHandler(string.Empty).GetImagePath;
            }
        }
        
        public void LoadCustomSkin()
        {
            if (string.IsNullOrEmpty(_blockData.GetImagePath()))
            {
                return;
            }
            
            // The name gets a ".ult" suffix under a "custom" folder, so "tree" becomes
            // custom/tree.ult with the platform's separator. The sprite rectangle spans the stored
            // size from the origin.
            Sprite sprite = ResourceModule.CreateLevelSprite(GetImagePathFunc(Path.Combine("custom", _blockData.GetImagePath() + ".ult")),new Rect(0, 0, _blockData.Size.x , _blockData.Size.y));

            // A failed load keeps the current sprite and raises no event.
            if (sprite == null)
            {
                return;
            }
            
            _block.GetRenderer().sprite = sprite;
            
            SkinLoadedEvent?.Invoke();
        }
        
        public void ReloadCustomSkin(string imageName = "")
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return;
            }
            _blockData.SetImagePath(imageName);
            LoadCustomSkin();
        }
        
        public void Destroy()
        {
            SkinLoadedEvent = null;
        }

        /// <summary>
        /// Expects a CustomSkinDrawParams. The path and size must both be set before LoadCustomSkin
        /// reads them.
        /// </summary>
        public void SetCustomData(object customParam)
        {
            CustomSkinDrawParams skinParam = customParam as CustomSkinDrawParams;
            _blockData.SetImagePath(skinParam.ImageRelativePath);
            _blockData.SetImageSize(skinParam.Size);
            LoadCustomSkin();
        }
    }
}
