/*
 * Runs a camera capture screen: on first show a coroutine asks for webcam permission, then
 * SetCamera streams a front or back device into backgroundImage. Taking a photo copies the current
 * frame into a Texture2D for the PhotoDragController and switches to edit mode, where rotate and
 * reset act on that controller. Preview caches the controller's result texture. Confirm writes
 * that texture as a PNG into the first free photo slot of the local level's custom block data and
 * dispatches the slot id. Hiding stops the stream and clears the cached result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.Events.UIEvent;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UI.Photograph;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using LevelLoader = Script.Manager.Level.LevelLoader;

public class PhotographPanel : CommonPanel
{
    public PhotoDragController webCamRawImage;
    public RawImage backgroundImage;
    private WebCamTexture webCamera;
    public GameObject photographParent, editPhotographParent;
    public Button photographBtn, turnCameraBtn, returnBtn, rotationBtn, resetBtn,confirmBtn;
    public Image photographImage;
    public RawImage previewImage;
    private WebCamDevice[] webCamDevices;
    /// <summary>
    /// Camera facing that SetCamera looks for; reset to back-facing on hide.
    /// </summary>
    private bool isFront = false;
    private Rect rect;
    private int CameraFPS = 60;
    public Button PreviewBtn;
    private int SrcId;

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
   
        var photographImageConers = new Vector3[4];
        photographImage.rectTransform.GetWorldCorners(photographImageConers);
        rect.width = photographImageConers[3].x - photographImageConers[0].x ;
        rect.height = photographImageConers[1].y - photographImageConers[0].y ;
        rect.x = photographImageConers[0].x;
        rect.y = photographImageConers[0].y;
        webCamRawImage.Init();
        // Init runs before the bound is passed, giving the drag controller the photo frame's area
        // from GetBound.
        webCamRawImage.SetBound(GetBound());
    }

    private Texture2D _resultImage;

    void OnPreview()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        // Confirm saves only what is cached here, so a photo that was never previewed is never
        // saved.
        _resultImage = webCamRawImage.GetResultTexture();
        previewImage.texture = _resultImage;
    }
    Rect GetBound()
    {
        var rectTransform = photographImage.GetComponent<RectTransform>();
        // Example: a 200x200 rect with a centered pivot starts at (-100,-100); adding
        // anchoredPosition (50,0) gives (-50,-100,200,200).
        var pos = rectTransform.anchoredPosition;
        var result = rectTransform.rect;
        result.position += pos;
        return result;
    }
    void OnReturn()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
        // Return first steps back from edit mode to capture mode, and only closes the panel from
        // capture mode.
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

    void OnConfrimClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        if(_resultImage==null)
            Hide();
        else
        {
            // Reset so the event carries 0 when SaveImage finds no free slot.
            SrcId = 0;
            SaveImage(_resultImage);
            _uiEventCenter.DispatchEvent(new CustomBlockEvent("custom_block_confirm",SrcId, Script.Manager.Config.ConfigData.CustomType.Other));
            Hide();
        }
        
    }

    void SaveImage(Texture2D result)
    {
        var levelHandler = LevelManager.GetInstance().GetLocalLevelHandler();
        // Starts from empty data when the level has none yet.
        var customBlock = levelHandler.GetCustomBlockData()??new LevelCustomBlock();
        var sourceItems = DataConfigManager.GetInstance()
            .GetConfigData<CustomEditSourceListData>("edit_source_custom_page_list")
            .GetEditSourceItemDatasByType(
                CustomEditSourceType.Photo);
        // Slots follow the order of the photo items from config; the first SrcId not yet in
        // PhotoBlock gets the image and the loop stops. Example: with items 1, 2 and 3 and slot 1
        // taken, the image is stored under 2 and SrcId becomes 2.
        foreach (var item in sourceItems)
        {
            if(customBlock.PhotoBlock.ContainsKey(item.SrcId))
                continue;
            var levelSourceHandler = new LevelSourceHandler(LevelLoader.LevelType.Local, "");
            var fileName = levelSourceHandler.SaveImage(result.EncodeToPNG());
            var newItem = new CustomBlockSaveItem()
            {
                SrcId = item.SrcId,
                FileName = fileName
            };
            SrcId = item.SrcId;
            customBlock.PhotoBlock.Add(item.SrcId,newItem);
            break;
        }
        // The data is saved even when every slot was already taken, in which case it is unchanged.
        levelHandler.SaveCustomBlockData(customBlock);  
    }
    void OnResetClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        webCamRawImage.Reset();
    }
    void OnRotationClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        webCamRawImage.Rotate();
    }
    void OnTurnCameraCick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        // With a single device, switching does nothing; with no device list, the facing still
        // flips and SetCamera blacks out the background.
        if(webCamDevices!=null &&webCamDevices.Length == 1)
            return; 
        if(webCamera!=null)
            webCamera.Stop();
        isFront = !isFront;
        SetCamera();
    }

    private void SetCamera()
    {
        if(webCamDevices == null ||webCamDevices.Length ==0)
        {
            backgroundImage.color = Color.black;
            return;
        }
        foreach (var device in webCamDevices)
        {
            // A single device is used whatever its facing; otherwise the first device matching
            // isFront is chosen, and if none matches, no new stream is started.
            if (webCamDevices.Length == 1 || device.isFrontFacing == isFront)
            {
                // A new WebCamTexture is created on every call, requesting the screen size at
                // CameraFPS.
                webCamera = new WebCamTexture(device.name, Screen.width, Screen.height,CameraFPS);
                backgroundImage.texture = webCamera;
                webCamera.Play();
                backgroundImage.gameObject.SetActive(true);
                webCamRawImage.gameObject.SetActive(false);
                break;
            }
        }
    }
    void OnPhotographClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        // Texture2Texture2D returns null when no camera stream exists.
        webCamRawImage.SetTexture2D(Texture2Texture2D(webCamera));
        ToPhotograph(false);
    }

    private Texture2D Texture2Texture2D(Texture texture)
    {
        if (texture == null) return null;
        Texture2D t2d = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);

        RenderTexture currentRT = RenderTexture.active;
        // The texture is blitted on the GPU into a temporary render texture, which is made active
        // because ReadPixels copies from the active render texture; afterwards the previous active
        // texture is restored and the temporary one released.
        RenderTexture tmp = RenderTexture.GetTemporary(texture.width, texture.height, 32);

        Graphics.Blit(texture, tmp);
        RenderTexture.active = tmp;

        t2d.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
        t2d.Apply();
        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(tmp);
        return t2d;
    }
    IEnumerator ScreenShoot()
    {
        yield return new WaitForEndOfFrame();
        var t2d = Texture2Texture2D(webCamera);
        webCamRawImage.SetSprite(Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f)));
        webCamRawImage.gameObject.SetActive(true);
        backgroundImage.gameObject.SetActive(false);
        ToPhotograph(false);
        yield return 0;
    }
    
    protected override void OnShow()
    {
        base.OnShow();
        ToPhotograph(true);
        // Only the first show starts the permission coroutine; later shows reuse the device list
        // through SetCamera.
        if (webCamera == null)
        {
            try
            {
                StartCoroutine("InitCamera");
            }
            catch (Exception e)
            {
                Debug.Log("没有相机 -> " + e.ToString());
            }
        }
        else if (webCamera != null)
        {
            SetCamera();
        }
    }

    private void ToPhotograph(bool isPhotograph)
    {
        if (isPhotograph)
        {
            photographParent.SetActive(true);
            editPhotographParent.SetActive(false);
            photographImage.gameObject.SetActive(true);
            backgroundImage.gameObject.SetActive(true);
            webCamRawImage.gameObject.SetActive(false);
            previewImage.gameObject.SetActive(false);

        }
        else
        {
            photographParent.SetActive(false);
            editPhotographParent.SetActive(true);
            photographImage.gameObject.SetActive(false);
            previewImage.gameObject.SetActive(true);
            backgroundImage.gameObject.SetActive(false);
            webCamRawImage.gameObject.SetActive(true);
        }

        // Every mode switch also resets the drag controller.
        webCamRawImage.Reset();
    }
    protected override void OnHide()
    {
        base.OnHide();
        if (webCamera != null)
            webCamera.Stop();
        // The next show starts on a back-facing device and needs a new preview before confirm
        // saves anything.
        isFront = false;
        _resultImage = null;
        backgroundImage.gameObject.SetActive(false);
    }

    public override int GetLayerIndex()
    {
        return 4;
    }

    public IEnumerator InitCamera()
    {
        //请求摄像头权限
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        // The yield waits for the permission request to finish; without permission the device list
        // stays null and no stream starts.
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            webCamDevices = WebCamTexture.devices; //获取所有可用的摄像头
            SetCamera();
            Debug.Log("InitCamera Complete");

        }
    }

}
