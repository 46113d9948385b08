/*
 * Lets the player pick an image file from disk, fit it into a frame, rotate it, preview the result
 * and save it as a custom album block for the local level. Opening the panel shows the selection
 * view; choosing a file loads it with a coroutine and switches to the edit view, where
 * webCamRawImage holds the image. The preview step fills _resultImage, and confirm uses that
 * texture to write a PNG, record it in the level's custom block data and dispatch the chosen
 * source id. Hiding clears _resultImage, so each session needs a fresh preview before confirm
 * saves anything.
 */
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.UILogic.Common;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Script.UI.Photograph;
using Script.Manager.Level;
using UgcCore.EventCore;
using Script.Events.UIEvent;
using Script.WindowsInteractive;
using System.IO;
using System.Runtime.InteropServices;
using Script.Module.Resource;
using LevelLoader = Script.Manager.Level.LevelLoader;

public class AlbumPanel : CommonPanel
{
    public PhotoDragController webCamRawImage;
    public GameObject photographParent;
    public GameObject editPhotographParent;

    public Button photographBtn;
    public Button turnCameraBtn;
    public Button returnBtn;
    public Button rotationBtn;
    public Button resetBtn;
    public Button confirmBtn;

    public Image photographImage;
    public RawImage previewImage;
    /// <summary>
    /// World-space rectangle of the photo frame, built from its corners in OnInited.
    /// </summary>
    private Rect rect;
    public Button PreviewBtn;
    /// <summary>
    /// Fit scale computed in Load; ResetImage and every ToPhotograph call restore the image to this
    /// scale.
    /// </summary>
    private Vector3 originalLocalScale = Vector3.one;
    /// <summary>
    /// Album source id of the last save; stays 0 when SaveImage finds no free slot.
    /// </summary>
    private int SrcId;
    /// <summary>
    /// Texture taken at preview time; confirm without a preview hides the panel without saving.
    /// </summary>
    private Texture2D _resultImage;

    protected override void OnInited()
    {
        base.OnInited();
        photographBtn.onClick.AddListener(OnPhotographClick);

        turnCameraBtn.onClick.AddListener(OnTurnCameraCick);

        returnBtn.onClick.AddListener(OnReturn);

        rotationBtn.onClick.AddListener(OnRotationClick);

        resetBtn.onClick.AddListener(OnResetClick);

        confirmBtn.onClick.AddListener(OnConfrimClick);
        PreviewBtn.onClick.AddListener(OnPreview);

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so width is corner
        // 3 minus corner 0 in x and height is corner 1 minus corner 0 in y.
        Vector3[] wordPoints = new Vector3[4];
        photographImage.rectTransform.GetWorldCorners(wordPoints);
        rect.width = wordPoints[3].x - wordPoints[0].x;
        rect.height = wordPoints[1].y - wordPoints[0].y;
        rect.x = wordPoints[0].x;
        rect.y = wordPoints[0].y;
        // Init runs before SetBound so the controller is set up before its bound is given.
        webCamRawImage.Init();
        webCamRawImage.SetBound(GetBound());
    }

    private void OnPreview()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
        _resultImage = webCamRawImage.GetResultTexture();
        previewImage.texture = _resultImage;
    }

    /// <summary>
    /// Returns the frame's local rect shifted by its anchoredPosition, placing the frame in its
    /// parent's space; a 200x100 rect centred at anchoredPosition (50, 0) gives x from -50 to 150.
    /// </summary>
    private Rect GetBound()
    {
        RectTransform rectTransform = photographImage.GetComponent<RectTransform>();
        var center = rectTransform.anchoredPosition;
        var bound = rectTransform.rect;
        bound.position += center;
        return bound;
    }

    private void OnReturn()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.RETURN);
        // In the edit view, return goes back to file selection instead of closing the panel.
        if (editPhotographParent.activeSelf)
        {
            editPhotographParent.SetActive(false);
            ToPhotograph(true);
        }
        else
        { 
            Hide();
        }
    }

    private void OnConfrimClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
        if (_resultImage == null)
        {
            Hide();
            return;
        };
        SrcId = 0;
        SaveImage(_resultImage);
        _uiEventCenter.DispatchEvent(new CustomBlockEvent("custom_block_confirm", SrcId, CustomType.Image));
        Hide();
    }

    private void SaveImage(Texture2D result)
    {
        var levelHandler = LevelManager.GetInstance().GetLocalLevelHandler();
        var customBlock = levelHandler.GetCustomBlockData() ?? new LevelCustomBlock();
        // Takes the first album source id not yet used in AlbumBlock, writes the PNG once for it
        // and stops; if every id is used, nothing is written but the block data is still saved.
        foreach (var srcItem in DataConfigManager.GetInstance().GetConfigData<CustomEditSourceListData>("edit_source_custom_page_list").GetEditSourceItemDatasByType(CustomEditSourceType.Album))
        {
            if (!customBlock.AlbumBlock.ContainsKey(srcItem.SrcId))
            {
                var filename = new LevelSourceHandler(LevelLoader.LevelType.Local, "").SaveImage(result.EncodeToPNG(), null);
                var saveItem = new CustomBlockSaveItem()
                {
                    SrcId = srcItem.SrcId,
                    FileName = filename,
                };
                SrcId = srcItem.SrcId;
                customBlock.AlbumBlock.Add(srcItem.SrcId, saveItem);
                break;
            }
        }
        levelHandler.SaveCustomBlockData(customBlock);
    }
    private void OnResetClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
    }

    private void ResetImage()
    {
        webCamRawImage.Reset(originalLocalScale);
    }

    private void OnRotationClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
        webCamRawImage.Rotate();
    }

    private void OnTurnCameraCick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
    }

    #region Upload
    IEnumerator Load(string path)
    {
        // Reads the chosen local file through a file URL so WWW can decode it into a texture.
        WWW www = new WWW("file://" + path);
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            // Each axis scales up only when the image is smaller than the frame; a 400x300 image
            // in an 800x600 frame gives rateX 2 and rateY 2, while 1600x300 gives rateX 1 and
            // rateY 2.
            var rateX = texture.width / photographImage.rectTransform.rect.width >= 1 ? 1 : photographImage.rectTransform.rect.width / texture.width;
            var rateY = texture.height / photographImage.rectTransform.rect.height >= 1 ? 1 : photographImage.rectTransform.rect.height / texture.height;
            // The larger ratio wins, so with rateX 1 and rateY 2 the image is scaled by 2.
            var rate = rateX > rateY ? rateX : rateY;
            originalLocalScale = Vector3.one * rate;
            webCamRawImage.SetImage(texture, originalLocalScale);
            ResetImage();
        }
    }

    private void GetImagePath(OpenFileName file)
    {
        string filepath = file.file;
        // The switch to the edit view happens at once; the texture arrives later, when the
        // coroutine sets it and resets to the new fit scale.
        StartCoroutine(Load(filepath));
        ToPhotograph(false);
    }

    #endregion

    private void OnPhotographClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
        OpenFileName ofn = new OpenFileName();
        // The native dialog needs the struct size and preallocated buffers whose lengths are
        // passed as maxFile and maxFileTitle.
        ofn.structSize = System.Runtime.InteropServices.Marshal.SizeOf(ofn);
        ofn.filter = "图片文件(*.jpg*.png)\0*.jpg;*.png";
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        // The dialog opens in the user's Pictures folder.
        ofn.initialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        ofn.title = "选择图片";
        ofn.defExt = "JPG";
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;
        OpenFileDlg.OpenFileSelectDialog(ofn, GetImagePath);
    }

    Texture2D Texture2Texture2D(Texture texture)
    {
        // A null source gives a null result, with no render texture taken.
        if (texture == null)
            return null;
        //create temp target texture
        Texture2D result = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);

        //store active RenderTexture, if any
        RenderTexture previous = RenderTexture.active;

        //set temp RenderTexture
        RenderTexture tmp = RenderTexture.GetTemporary(texture.width, texture.height, 32);

        //store src to temp
        Graphics.Blit(texture, tmp);

        //set dst active
        RenderTexture.active = tmp;

        //read from RenderTexture instead of src
        result.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
        // Apply uploads the pixels read from the render texture so the texture can be used.
        result.Apply();

        //restore active RenderTexture, if any
        RenderTexture.active = previous;

        //release temp
        RenderTexture.ReleaseTemporary(tmp);

        return result;
    }

    IEnumerator ScreenShoot(Texture2D texture2D)
    {
        // Waits for the end of the frame before building the sprite, with its pivot at the centre.
        yield return new WaitForEndOfFrame();
        webCamRawImage.SetSprite(Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f)));
        webCamRawImage.gameObject.SetActive(true);
        ToPhotograph(false);
        yield return 0;
    }

    protected override void OnShow()
    {
        base.OnShow();
        ToPhotograph(true);
    }

    /// <summary>
    /// True shows the file selection view and hides the editor and preview; false shows the editor,
    /// the image and the preview and hides the frame image; both end by restoring the image to
    /// originalLocalScale.
    /// </summary>
    private void ToPhotograph(bool isPhotograph)
    {
        if (isPhotograph)
        {
            photographParent.SetActive(true);
            editPhotographParent.SetActive(false);
            webCamRawImage.gameObject.SetActive(false);
            previewImage.gameObject.SetActive(false);
        }
        else
        {
            photographParent.SetActive(false);
            editPhotographParent.SetActive(true);
            photographImage.gameObject.SetActive(false);
            previewImage.gameObject.SetActive(true);
            webCamRawImage.gameObject.SetActive(true);
        }
        ResetImage();
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Clearing the result means confirm after reopening requires a new preview.
        _resultImage = null;
    }
    public override int GetLayerIndex()
    {
        return 4;
    }
}
