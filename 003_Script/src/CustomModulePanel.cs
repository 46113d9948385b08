/*
 * Lets the player pick a frame template from one of three categories (physics, decoration, boss),
 * import a picture from disk, position it by dragging, wheel zoom, hold-to-scale and
 * hold-to-rotate, and then bake what lies inside the frame into a texture stored as a custom
 * image. OnInited builds one list item per config entry and wires the controls. A category toggle
 * swaps the visible list through OnSwich, and picking an item runs SetItem and UpdateFrameData to
 * load the frame, the optional official overlay and its matte. Importing goes through a native
 * file dialog, Load and LoadImage, then ImportImageToScreen, which also builds an offscreen camera
 * that renders a mirrored sprite into rawImage. OnSave samples the screen under the frame in
 * GetImage, may cut it with the matte in HanderMatte, and SaveImage writes the image and a padded
 * icon, persists them and raises a confirm event; the isLoading and isHandering flags keep these
 * coroutine callbacks from overlapping.
 */
using Script.Config.ConfigData;
using Script.Manager;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Storage;
using Script.Module.Account;
using Script.UILogic.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Script.Manager.Storage.UserStorage;

/// <summary>
/// Overrides OnInited for one-time wiring and OnShow to reset the editor every time the panel
/// appears.
/// </summary>
public class CustomModulePanel : CommonPanel
{
    public Button helpBtn;
    public Button returnBtn;
    public Toggle physicsToggle;
    public Toggle decorteToggle;
    public Toggle bossToggle;
    /// <summary>
    /// One instantiated item per config entry of each category; OnSwich keeps only one of these
    /// three lists visible at a time.
    /// </summary>
    List<CustomModuleItem> physicsList = new List<CustomModuleItem>();
    List<CustomModuleItem> decorteList = new List<CustomModuleItem>();
    List<CustomModuleItem> bossList = new List<CustomModuleItem>();
    /// <summary>
    /// Category chosen by the toggles; set only in OnPhysics, OnDecorte and OnBoss, and tested in
    /// several places next to currentItem.Type.
    /// </summary>
    ModelType currentModelType;

    CustomModelListConfigData configData;
    int unitPixel = 100;

    int physicIndex, decorteIndex;

    public CustomModuleItem prefab;
    public Image importImage;
    public Image frameImage;
    public Image officalImage;
    public Button importBtn;
    public Button reimportBtn;
    /// <summary>
    /// Sprite caches keyed by frame size and by the official overlay path, so switching between
    /// items reuses sprites that ImageUtil.CreateSprite built once.
    /// </summary>
    Dictionary<string, Sprite> frameDic = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> officalDic = new Dictionary<string, Sprite>();
    // 最小缩放比例
    float minScale = 0.1f;
    // 最大缩放比例
    float maxScale = 10f;
    // 缩放速度
    float scaleSpeed = 0.1f;
    /// <summary>
    /// Step for the hold-to-scale buttons; it is multiplied by scaleSpeed, so each press callback
    /// changes the scale by 0.1 × 0.05 = 0.005.
    /// </summary>
    float onPressScaleSpeed = 0.05f;
    /// <summary>
    /// Degrees per second for the hold-to-rotate buttons; each callback turns by Time.deltaTime
    /// times this, e.g. 0.02 s × 50 = 1 degree.
    /// </summary>
    float rotationSpeed = 50f; // 旋转速度

    Vector3 originPosition;
    public GameObject saveParent;
    public Toggle officalModelToggle;
    public UButton magnifyBtn;
    public UButton smallerBtn;
    public UButton leftRotateBtn;
    public UButton rightRotateBtn;
    public Button saveBtn;

    /// <summary>
    /// z is 0, so every scale step changes only x and y and leaves the z scale of the image
    /// untouched.
    /// </summary>
    Vector3 scaleBase = new Vector3(1, 1, 0);
    /// <summary>
    /// Local corners of importImage, filled by GetImage; per GetLocalCorners, index 0 is
    /// bottom-left and 2 is top-right, and ConventLocalPostionToPixelPosition uses them as the
    /// texture bounds.
    /// </summary>
    Vector3[] inputPosition = new Vector3[4];
    /// <summary>
    /// World corners of the frame; index 0, bottom-left, is the sampling origin in GetImage.
    /// </summary>
    Vector3[] framePositions = new Vector3[4];
    public RawImage rawImage;
    private RectTransform importImageRectTransform;
    private Texture2D importTexture2D;

    /// <summary>
    /// Output size set by UpdateFrameData: 760 on the longer side, with the shorter side scaled by
    /// the item's aspect ratio.
    /// </summary>
    public int ActualFrameHeight { get; set; }//实际像素图片高度
    public int ActualFrameWidth { get; set; }//实际像素图片宽度

    /// <summary>
    /// Last picked item of each category, restored when its toggle is selected again; the physics
    /// one is also restored by OnShow.
    /// </summary>
    ICustomModelItem lastPhysicItem;
    ICustomModelItem lastDecorteItem;
    ICustomModelItem lastBossItem;
    public ICustomModelItem currentItem;
    /// <summary>
    /// Fully transparent white, written for every pixel outside the imported image, outside the
    /// matte cut or in the icon padding.
    /// </summary>
    Color tempColor = new Color(1, 1, 1, 0);

    /// <summary>
    /// Loaded lazily by GetUserCustomInamgeData and reloaded on login; SaveImage reads the field
    /// directly.
    /// </summary>
    UserCustomImageData userCustomImageData;

    Vector2 outTempPosition = Vector2.zero;
    bool isHandering = false;
    bool bOpenStatistics = false;
    string currentLevelId = "";

    /// <summary>
    /// Side length, in canvas pixels, of the square frame area; frame sprites, the offscreen render
    /// target and the icon are all sized from it.
    /// </summary>
    private const int bastWidth = 760;
    public static int BastWidth { get { return bastWidth; } }
    /// <summary>
    /// Border in pixels trimmed from each side of the capture in GetImage and from the render
    /// texture size in CreateCamera.
    /// </summary>
    private const int frameWidth = 8;

    Camera viewCamera;//自定义渲染相机
    RenderTexture renderTexture;//渲染输出图片

    Texture2D resultTexture;
    /// <summary>
    /// Textures loaded with isSave true, keyed by file path, so the same matte is read from disk
    /// only once; imported pictures use isSave false and stay out of this cache.
    /// </summary>
    Dictionary<string, Texture2D> texture2DCache = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Enables wheel zoom only after a picture has been imported; cleared in OnInited and OnShow.
    /// </summary>
    private bool isCanScale = false;
    /// <summary>
    /// Sprite object in front of the offscreen camera that receives the same drags, scale and
    /// rotation as importImage, so rawImage shows the same framing.
    /// </summary>
    GameObject clonePreive;
    public ImageDrag ImageDrag;
    public Image previewMask;
    Texture2D maskingTexture2D;
    public Image previewImage;
    /// <summary>
    /// Lower-cased extension of the imported file, e.g. ".jpg"; switched to ".png" once a sampled
    /// pixel falls outside the picture and gets the transparent colour.
    /// </summary>
    string currentFormat;

    public GameObject prompt;
    public UText promptText;
    /// <summary>
    /// Supplies the compression coefficient that SaveImage passes along, chosen by the item's
    /// longer side.
    /// </summary>
    private CustomSkinCompressCoefficientData coefficientData;
    /// <summary>
    /// True while a LoadImage coroutine runs; Load queues any further request behind it.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// Runs once: wires every control, clones the prefab under its own parent for each config entry
    /// of the three categories, and hides the import preview until a picture is loaded.
    /// </summary>
    protected override void OnInited()
    {
        base.OnInited();
        coefficientData = DataConfigManager.GetInstance().GetCustomSkinCompressCoefficientData();
        helpBtn.onClick.AddListener(OnHelp);
        returnBtn.onClick.AddListener(OnClose);
        physicsToggle.onValueChanged.AddListener(OnPhysics);
        decorteToggle.onValueChanged.AddListener(OnDecorte);
        bossToggle.onValueChanged.AddListener(OnBoss);
        importBtn.onClick.AddListener(OnImport);
        reimportBtn.onClick.AddListener(OnImport);
        officalModelToggle.onValueChanged.AddListener(OnOfficalModelToggle);
        magnifyBtn.onPress.AddListener(OnMagnify);
        smallerBtn.onPress.AddListener(OnSmaller);
        leftRotateBtn.onPress.AddListener(OnLeftPress);
        rightRotateBtn.onPress.AddListener(OnRightPress);
        saveBtn.onClick.AddListener(OnSave);
        configData = DataConfigManager.GetInstance().GetCustomModelListConfigData();
        // The prefab lives in the list container only as a template, so it is hidden; OnSwich
        // shows or hides the clones.
        prefab.gameObject.SetActive(false);
        ImageDrag.OnSelectEvent += OnSelectImage;
        foreach (var item in configData.GetPhysicsData())
        {
            var moduleItem = GameObject.Instantiate(prefab, prefab.transform.parent);
            moduleItem.SetData(item);
            moduleItem.action += OnPhysicsItem;
            physicsList.Add(moduleItem);
        }

        foreach (var item in configData.GetDecorteData())
        {
            var moduleItem = GameObject.Instantiate(prefab, prefab.transform.parent);
            moduleItem.SetData(item);
            moduleItem.action += OnDecorteItem;
            decorteList.Add(moduleItem);
        }
        foreach (var item in configData.GetBossData())
        {
            var moduleItem = GameObject.Instantiate(prefab, prefab.transform.parent);
            moduleItem.SetData(item);
            moduleItem.action += OnBossItem;
            bossList.Add(moduleItem);
        }

        importImage.gameObject.SetActive(false);
        originPosition = importImage.transform.position;
        saveParent.gameObject.SetActive(false);
        importImageRectTransform = importImage.GetComponent<RectTransform>();

        // Per-user image data is reloaded after each login, so saves go to the data of the account
        // now signed in.
        _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnLogin;

        isHandering = false;
        // Dragging importImage also drags the offscreen clone through Move.
        importImage.GetComponent<ImageDrag>().Move = Move;
        isCanScale = false;
    }

    /// <summary>
    /// Shows the loading prompt with a localised text key; LoadImage opens it at the start and
    /// ClosePrompt hides it when the load ends.
    /// </summary>
    void ShowPromptUseKey(string textKey)
    {
        prompt.gameObject.SetActive(true);
        promptText.SetTerm(textKey);
    }
    void ClosePrompt()
    {
        prompt.gameObject.SetActive(false);
    }

    /// <summary>
    /// Wheel zoom on the imported image. Shrinking works only while x scale is above 0.1 and
    /// growing only while it is below 10; each step is 0.1 × wheel delta, then clamped, e.g. 0.15
    /// with delta -1 gives 0.05, clamped to 0.1. The clone gets the same change so both views
    /// agree.
    /// </summary>
    void OnSelectImage()
    {
        if (isCanScale)
        {
            if (importImage.transform.localScale.x > minScale && Input.mouseScrollDelta.y < 0)
            {
                importImage.transform.localScale += scaleBase * scaleSpeed * Input.mouseScrollDelta.y;
                if (clonePreive)
                {
                    clonePreive.transform.localScale += scaleBase * scaleSpeed * Input.mouseScrollDelta.y;
                }

                if (importImage.transform.localScale.x < minScale)
                {
                    importImage.transform.localScale = scaleBase * minScale;
                    if (clonePreive)
                    {
                        clonePreive.transform.localScale = scaleBase * minScale;
                    }
                }
            }
            else if (importImage.transform.localScale.x < maxScale && Input.mouseScrollDelta.y > 0)
            {
                importImage.transform.localScale += scaleBase * scaleSpeed * Input.mouseScrollDelta.y;
                if (clonePreive)
                {
                    clonePreive.transform.localScale += scaleBase * scaleSpeed * Input.mouseScrollDelta.y;
                }
                if (importImage.transform.localScale.x > maxScale)
                {
                    importImage.transform.localScale = scaleBase * maxScale;
                    if (clonePreive)
                    {
                        clonePreive.transform.localScale = scaleBase * maxScale;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the stored data under the key custom_image_data the first time it is asked for, then
    /// returns that instance.
    /// </summary>
    public UserCustomImageData GetUserCustomInamgeData()
    {
        if (userCustomImageData == null)
        {
            userCustomImageData = LocalStorageManager.GetInstance().GetUserData<UserCustomImageData>("custom_image_data");
        }
        return userCustomImageData;
    }

    void OnLogin()
    {
        userCustomImageData = LocalStorageManager.GetInstance().GetUserData<UserCustomImageData>("custom_image_data");
    }


    /// <summary>
    /// Hold-to-rotate: turns importImage around the frame's position about the back axis by
    /// deltaTime × 50 degrees, and the clone around its parent camera by the same angle, so both
    /// previews stay aligned.
    /// </summary>
    void OnRightPress()
    {
        importImage.transform.RotateAround(frameImage.transform.position, Vector3.back, Time.deltaTime * rotationSpeed);// 旋转
        if (clonePreive)
        {
            clonePreive.transform.RotateAround(clonePreive.transform.parent.position, Vector3.back, Time.deltaTime * rotationSpeed);// 旋转
        }
    }

    /// <summary>
    /// Counterpart of OnRightPress about the forward axis, so it turns the other way.
    /// </summary>
    void OnLeftPress()
    {
        importImage.transform.RotateAround(frameImage.transform.position, Vector3.forward, Time.deltaTime * rotationSpeed);// 旋转
        if (clonePreive)
        {
            clonePreive.transform.RotateAround(clonePreive.transform.parent.position, Vector3.forward, Time.deltaTime * rotationSpeed);// 旋转
        }
    }

    /// <summary>
    /// Maps one screen point to a pixel of the imported texture. The point is converted into
    /// importImage's own local space, which undoes the user's move, scale and rotation; inside the
    /// rectangle from corner 0 to corner 2 the offset from corner 0 is the pixel index, e.g. local
    /// (-100, 50) on a 400×300 image with corner 0 at (-200, -150) reads pixel (100, 200). Points
    /// outside return transparent and force PNG output.
    /// </summary>
    Color ConventLocalPostionToPixelPosition(Vector2 screenPosition)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(importImage.rectTransform, screenPosition, null, out outTempPosition);
        if (outTempPosition.x >= inputPosition[0].x && outTempPosition.y >= inputPosition[0].y && outTempPosition.x <= inputPosition[2].x && outTempPosition.y <= inputPosition[2].y)
        {
            return importTexture2D.GetPixel((int)(outTempPosition.x - inputPosition[0].x), (int)(outTempPosition.y - inputPosition[0].y));
        }
        else
        {
            if (currentFormat != ".png")
            {
                currentFormat = ".png";
            }
            return tempColor;
        }
    }

    /// <summary>
    /// Turning the overlay on for a physics or boss item shows officalImage and, when the item
    /// allows it, the mask preview instead of the plain preview; every other case hides both
    /// overlays and shows the plain preview.
    /// </summary>
    private void OnOfficalModelToggle(bool arg0)
    {
        if (arg0 && (currentModelType == ModelType.Physics || currentModelType == ModelType.Boss))//忽略了装饰类型的
        {
            officalImage.gameObject.SetActive(true);
            if (currentItem.IsAllowUse)
            {
                previewMask.gameObject.SetActive(true);
                previewImage.gameObject.SetActive(false);
            }
            else
            {
                previewMask.gameObject.SetActive(false);
                previewImage.gameObject.SetActive(true);
            }
        }
        else
        {
            officalImage.gameObject.SetActive(false);
            previewMask.gameObject.SetActive(false);
            previewImage.gameObject.SetActive(true);
        }
    }

    void OnSave()
    {
        // isHandering blocks double saves while the async matte load runs. It is cleared in
        // SaveImage, when the matte fails to load, and when the panel is shown again.
        if (isHandering || currentItem == null) return;
        isHandering = true;
        // The capture is taken now, before any matte load, so moving the picture while the matte
        // loads does not change what gets saved.
        resultTexture = GetImage();
        //对采集的数据和马赛克掩码叠加处理，如果官方标识为开启的话
        switch (currentItem.Type)
        {
            case ModelType.Physics:
                if (officalModelToggle.isOn && currentItem.IsAllowUse)
                {
                    Load(currentItem.MattePath, HanderMatte);
                }
                else
                {
                    SaveImage(resultTexture);
                }
                break;
            case ModelType.Decorte:
                SaveImage(resultTexture);
                break;
            case ModelType.Boss:
                if (officalModelToggle.isOn && currentItem.IsAllowUse)
                {
                    Load(currentItem.MattePath, HanderMatte);
                }
                else
                {
                    SaveImage(resultTexture);
                }
                break;
        }
    }

    /// <summary>
    /// Callback of the matte load in SetItem: keeps the texture and shows it as the mask preview
    /// sprite with a centred pivot.
    /// </summary>
    void HanderMasking(Texture2D masking)
    {
        maskingTexture2D = masking;
        masking.Apply();
        previewMask.sprite = Sprite.Create(masking, new Rect(0, 0, masking.width, masking.height), new Vector2(0.5f, 0.5f));
    }
    /// <summary>
    /// 抠图的masking处理
    /// </summary>
    /// <param name="masking"></param>
    void HanderMatte(Texture2D masking)
    {
        Texture2D tempTexture2D = new Texture2D(resultTexture.width, resultTexture.height, resultTexture.format, false);
        // The matte is centred over the capture: endX and endY are half the size difference, e.g.
        // a 760-wide matte over a 744-wide capture gives 8. Pixels where the matte alpha is 0 keep
        // the captured colour; all others become transparent.
        int endX = (masking.width - tempTexture2D.width) / 2;
        int endY = (masking.height - tempTexture2D.height) / 2;
        for (int x = 0; x < tempTexture2D.width; x++)
        {
            for (int y = 0; y < tempTexture2D.height; y++)
            {
                tempTexture2D.SetPixel(x, y, masking.GetPixel(x + endX, y + endY).a == 0 ? resultTexture.GetPixel(x, y) : tempColor);
            }
        }
        tempTexture2D.Apply();
        SaveImage(tempTexture2D);
    }

    /// <summary>
    /// Shifts the image by the item's OffsetX and OffsetY at the same size: output pixel (x, y)
    /// reads source pixel (x - OffsetX, y - OffsetY), and pixels whose source falls outside become
    /// transparent. With OffsetX 5, columns 0 to 4 are transparent and column 5 shows source column
    /// 0.
    /// </summary>
    public Texture2D HanderOffset(Texture2D texture2D)
    {
        Texture2D tempTexture2D = new Texture2D(texture2D.width, texture2D.height);
        for (int x = 0; x < texture2D.width; x++)
        {
            for (int y = 0; y < texture2D.height; y++)
            {
                if (x - currentItem.OffsetX >= 0 && x - currentItem.OffsetX < texture2D.width && y - currentItem.OffsetY >= 0 && y - currentItem.OffsetY < texture2D.height)
                {
                    tempTexture2D.SetPixel(x, y, texture2D.GetPixel(x - currentItem.OffsetX, y - currentItem.OffsetY));
                }
                else
                {
                    tempTexture2D.SetPixel(x, y, tempColor);
                }
            }
        }
        return tempTexture2D;
    }

    /// <summary>
    /// End of every save path: records a new item that copies the template's ids, type and size,
    /// writes the image with a compression coefficient, builds and writes an icon, persists the
    /// data, clears isHandering, raises the confirm event and closes the panel.
    /// </summary>
    public void SaveImage(Texture2D texture2D)
    {
        UserCustomImageDataItem userCustomImageDataItem = new UserCustomImageDataItem();
        userCustomImageDataItem.id = userCustomImageData.GetNewId();
        userCustomImageDataItem.relativeId = currentItem.RelativeID;
        userCustomImageDataItem.type = currentItem.Type;
        userCustomImageDataItem.width = currentItem.Width;
        userCustomImageDataItem.height = currentItem.Height;
        userCustomImageDataItem.originId = currentItem.ID;
        // Physics saves with the physics toggle on, and boss saves with the boss toggle on, are
        // stored as PNG whatever was imported.
        if (currentItem.Type == ModelType.Physics && physicsToggle.isOn || currentModelType == ModelType.Boss && bossToggle.isOn)
        {
            currentFormat = ".png";
        }
        userCustomImageDataItem.format = currentFormat;
        string texture2DPath = "";
        // The coefficient is looked up by the item's longer side, e.g. a 3×2 item looks up 3; JPEG
        // output passes 1 instead, except on the offset path.
        if (currentItem.Type == ModelType.Physics || currentModelType == ModelType.Boss)
        {
            if (officalModelToggle.isOn)
            {
                // Only with the overlay on, an allowed item and a non-zero offset is the image
                // shifted by HanderOffset before it is written.
                if ((currentItem.OffsetX != 0 || currentItem.OffsetY != 0) && currentItem.IsAllowUse)
                {
                    texture2DPath = userCustomImageData.SaveImage(HanderOffset(texture2D), currentFormat, coefficientData.GetCoefficient(currentItem.Width > currentItem.Height ? currentItem.Width : currentItem.Height));
                }
                else
                {
                    texture2DPath = userCustomImageData.SaveImage(texture2D, currentFormat, currentFormat == ".jpg" ? 1 : coefficientData.GetCoefficient(currentItem.Width > currentItem.Height ? currentItem.Width : currentItem.Height));
                }
            }
            else
            {
                texture2DPath = userCustomImageData.SaveImage(texture2D, currentFormat, currentFormat == ".jpg" ? 1 : coefficientData.GetCoefficient(currentItem.Width > currentItem.Height ? currentItem.Width : currentItem.Height));
            }
        }
        else
        {
            texture2DPath = userCustomImageData.SaveImage(texture2D, currentFormat, currentFormat == ".jpg" ? 1 : coefficientData.GetCoefficient(currentItem.Width > currentItem.Height ? currentItem.Width : currentItem.Height));
        }
        userCustomImageDataItem.path = texture2DPath;

        userCustomImageData.Add(userCustomImageDataItem);

        #region 生成icon

        // The icon canvas is 760 + 2 × 10 = 780 pixels square with the image centred; e.g. a
        // 744×744 image sits 18 pixels in on both axes and the rest stays transparent.
        int marginSpace = 10;
        Texture2D tempTexture2D = new Texture2D(BastWidth + marginSpace * 2, BastWidth + marginSpace * 2, texture2D.format, false);
        int endX = (tempTexture2D.width - texture2D.width) / 2;
        int endY = (tempTexture2D.height - texture2D.height) / 2;
        for (int x = 0; x < tempTexture2D.width; x++)
        {
            for (int y = 0; y < tempTexture2D.height; y++)
            {
                if (x - endX >= 0 && x - endX < texture2D.width && y - endY >= 0 && y - endY < texture2D.height)
                {
                    tempTexture2D.SetPixel(x, y, texture2D.GetPixel(x - endX, y - endY));
                }
                else
                {
                    tempTexture2D.SetPixel(x, y, tempColor);
                }
            }
        }
        tempTexture2D.Apply();
        userCustomImageDataItem.iconPath = userCustomImageData.SaveIcon(tempTexture2D);
        #endregion
        userCustomImageData.Save();

        isHandering = false;

        // Raises custom_block_confirm with the new image id and the Image custom type, then closes
        // the panel.
        _uiEventCenter.DispatchEvent(new Script.Events.UIEvent.CustomBlockEvent("custom_block_confirm", userCustomImageDataItem.id, Script.Manager.Config.ConfigData.CustomType.Image));
        OnClose();
    }

    /// <summary>
    /// Turns importImage by a fixed 10 degrees about the back axis around the frame's position.
    /// </summary>
    void OnRightRotate()
    {
        importImage.transform.RotateAround(frameImage.transform.position, Vector3.back, 10f);// 旋转
        if (clonePreive)
        {
            clonePreive.transform.RotateAround(clonePreive.transform.parent.position, Vector3.back, Time.deltaTime * rotationSpeed);// 旋转
        }
    }

    /// <summary>
    /// Same as OnRightRotate about the forward axis, turning the other way.
    /// </summary>
    void OnLeftRotate()
    {
        importImage.transform.RotateAround(frameImage.transform.position, Vector3.forward, 10f);// 旋转
        if (clonePreive)
        {
            clonePreive.transform.RotateAround(clonePreive.transform.parent.position, Vector3.forward, Time.deltaTime * rotationSpeed);// 旋转
        }
    }

    /// <summary>
    /// Hold-to-shrink: lowers the scale by 0.005 per callback while x scale is above 0.1; the check
    /// happens before the step, so it can end one step past the limit, e.g. 0.102 goes to 0.097.
    /// </summary>
    void OnSmaller()
    {
        if (importImage.transform.localScale.x > minScale)
        {
            importImage.transform.localScale -= scaleBase * scaleSpeed * onPressScaleSpeed;
            if (clonePreive)
            {
                clonePreive.transform.localScale -= scaleBase * scaleSpeed * onPressScaleSpeed;
            }
        }
    }

    /// <summary>
    /// Hold-to-grow: adds 0.005 per callback while x scale is below 10, with the same one-step
    /// overshoot as OnSmaller.
    /// </summary>
    void OnMagnify()
    {
        if (importImage.transform.localScale.x < maxScale)
        {
            importImage.transform.localScale += scaleBase * scaleSpeed * onPressScaleSpeed;
            if (clonePreive)
            {
                clonePreive.transform.localScale += scaleBase * scaleSpeed * onPressScaleSpeed;
            }
        }
    }
    /// <summary>
    /// Opens the native Windows open-file dialog through the OpenFileName structure: structSize
    /// must be its marshalled size, and file and fileTitle are preallocated 256 and 64 character
    /// buffers whose lengths go into maxFile and maxFileTitle. The filter holds a description and a
    /// pattern list separated by a null character. GetImagePath receives the result.
    /// </summary>
    void OnImport()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        Script.WindowsInteractive.OpenFileName ofn = new Script.WindowsInteractive.OpenFileName();
        ofn.structSize = Marshal.SizeOf(ofn);
        ofn.filter = "图片文件(*.jpg*.png)\0*.jpg;*.png";
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        ofn.initialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);//默认路径
        ofn.title = "选择图片";
        ofn.defExt = "JPG";
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;
        Script.WindowsInteractive.OpenFileDlg.OpenFileSelectDialog(ofn, GetImagePath);
    }

    /// <summary>
    /// Takes the lower-cased extension as the starting output format, loads the file without
    /// caching, and swaps the import button for the reimport button before the load has finished.
    /// </summary>
    void GetImagePath(Script.WindowsInteractive.OpenFileName file)
    {
        string path = file.file;
        currentFormat = Path.GetExtension(path).ToLower();
        Load(path, ImportImageToScreen, false, "common_image_import");
        importBtn.gameObject.SetActive(false);
        reimportBtn.gameObject.SetActive(true);
        rawImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Callback of the import load: drops any previous offscreen camera, shows the picture centred,
    /// unscaled and unrotated, then builds a new camera for the preview and enables wheel zoom.
    /// </summary>
    void ImportImageToScreen(Texture2D texture)
    {
        DestroyCamera();
        importTexture2D = texture;
        importImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        // Making the local size equal to the texture size makes one local unit one texture pixel,
        // which the pixel lookup in ConventLocalPostionToPixelPosition relies on.
        importImage.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height);
        importImage.gameObject.SetActive(true);
        importImage.rectTransform.anchoredPosition = Vector2.zero;
        saveParent.SetActive(true);
        importImage.transform.localScale = Vector3.one;
        importImage.transform.localEulerAngles = Vector3.zero;
        CreateCamera(BastWidth, BastWidth, texture);
        isCanScale = true;
    }
    /// <summary>
    /// 加载图片
    /// </summary>
    /// <param name="path">图片路径</param>
    /// <param name="isSave">是否是朝保存,masking默认存</param>
    void Load(string path, Action<Texture2D> callback, bool isSave = true, string promptKey = "common_image_handle")
    {
        // Only one load runs at a time. Load requests made meanwhile wait until the current load
        // finishes.
        if (isLoading)
        {
            StartCoroutine(WaitAndLoad(path, callback, isSave, promptKey));
            return;
        }
        isLoading = true;
        // Only save loads, such as mattes, use the cache; a hit calls back at once and releases
        // the lock without starting a coroutine.
        if (isSave)
        {
            if (texture2DCache.TryGetValue(path, out Texture2D texture))
            {
                callback?.Invoke(texture);
                isLoading = false;
                return;
            }
            else
            {
                StartCoroutine(LoadImage(path, callback, isSave, promptKey));
            }
        }
        else
        {
            StartCoroutine(LoadImage(path, callback, isSave, promptKey));
        }
    }

    /// <summary>
    /// Polls once per frame until the running load ends, then calls Load again; when several are
    /// waiting, the first to resume takes the lock and the rest queue again.
    /// </summary>
    IEnumerator WaitAndLoad(string path, Action<Texture2D> callback, bool isSave, string promptKey)
    {
        while (isLoading) yield return null;
        Load(path, callback, isSave, promptKey);
    }

    IEnumerator LoadImage(string path, Action<Texture2D> callback, bool isSave, string promptKey)
    {
        ShowPromptUseKey(promptKey);
        UnityWebRequest www = new UnityWebRequest("file://" + path);
        DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
        www.downloadHandler = texDl;
        yield return www.SendWebRequest();
        // A failed request neither calls the callback nor fills the cache.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            if (isSave)
            {
                texture2DCache.Add(path, texDl.texture);
            }
            callback?.Invoke(texDl.texture);
        }
        else if (callback == (Action<Texture2D>)HanderMatte)
        {
            isHandering = false;
        }
        // The prompt and the lock are released whether the load succeeded or not.
        ClosePrompt();
        isLoading = false;
    }

    /// <summary>
    /// Resets the editor each time the panel opens: clears both flags, hides the picture and
    /// overlays, selects the physics category, reselects the last physics item or activates the
    /// first list entry, removes the offscreen camera and restores the import button. Setting a
    /// toggle's isOn raises its listener when the value changes, so OnPhysics and
    /// OnOfficalModelToggle can run from here.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        isLoading = false;
        isHandering = false;
        importImage.gameObject.SetActive(false);
        saveParent.SetActive(false);
        officalImage.gameObject.SetActive(false);
        officalModelToggle.isOn = false;
        officalImage.gameObject.SetActive(false);
        physicsToggle.isOn = true;
        isCanScale = false;
        if (lastPhysicItem != null)
        {
            OnPhysicsItem(lastPhysicItem);
        }
        else
        {
            if (physicsList.Count > 0)
            {
                physicsList[0].SetActive(true);
            }
        }
        DestroyCamera();
        importBtn.gameObject.SetActive(true);
        reimportBtn.gameObject.SetActive(false);
        previewMask.gameObject.SetActive(false);
        rawImage.gameObject.SetActive(false);
        ClosePrompt();
    }

    /// <summary>
    /// Item click handler: remembers the pick for its category, makes it current, then loads its
    /// frame and recomputes the output size; the physics and boss handlers below do the same for
    /// their categories.
    /// </summary>
    void OnDecorteItem(ICustomModelItem obj)
    {
        lastDecorteItem = obj;
        currentItem = obj;
        SetItem(obj);
        UpdateFrameData();
    }

    void OnPhysicsItem(ICustomModelItem obj)
    {
        lastPhysicItem = obj;
        currentItem = obj;
        SetItem(obj);
        UpdateFrameData();
    }
    void OnBossItem(ICustomModelItem obj)
    {
        lastBossItem = obj;
        currentItem = obj;
        SetItem(obj);
        UpdateFrameData();
    }

    /// <summary>
    /// Sets the frame sprite for the item's size, created once and kept in frameDic. Physics and
    /// boss items also show or hide the overlay toggle and previews by IsAllowUse, keep the overlay
    /// sprite in officalDic by MashPath and load the matte into the mask preview; decoration items
    /// only get the frame.
    /// </summary>
    void SetItem(ICustomModelItem obj)
    {
        switch (obj.Type)
        {
            case ModelType.Physics:
                if (!frameDic.ContainsKey(obj.Size))
                {
                    frameDic.Add(obj.Size, ImageUtil.CreateSprite(obj.FramePath, new Rect(0, 0, BastWidth, BastWidth)));
                }
                frameImage.sprite = frameDic[obj.Size];
                if (obj.IsAllowUse)
                {
                    officalImage.gameObject.SetActive(officalModelToggle.isOn);
                    previewMask.gameObject.SetActive(officalModelToggle.isOn);
                    previewImage.gameObject.SetActive(!officalModelToggle.isOn);
                    officalModelToggle.gameObject.SetActive(true);
                    if (!officalDic.ContainsKey(obj.MashPath))
                    {
                        officalDic.Add(obj.MashPath, ImageUtil.CreateSprite(obj.MashPath, new Rect(0, 0, BastWidth, BastWidth)));
                    }
                    officalImage.sprite = officalDic[obj.MashPath];
                }
                else
                {
                    officalModelToggle.gameObject.SetActive(false);
                    officalImage.gameObject.SetActive(false);
                    previewImage.gameObject.SetActive(true);
                    previewMask.gameObject.SetActive(false);
                }
                // The matte load goes through the cache, so picking the same item again applies it
                // without reading the file.
                Load(obj.MattePath, HanderMasking);
                return;
            case ModelType.Decorte:
                if (!frameDic.ContainsKey(obj.Size))
                {
                    frameDic.Add(obj.Size, ImageUtil.CreateSprite(obj.FramePath, new Rect(0, 0, BastWidth, BastWidth)));
                }
                frameImage.sprite = frameDic[obj.Size];
                return;
            case ModelType.Boss:
                if (!frameDic.ContainsKey(obj.Size))
                {
                    frameDic.Add(obj.Size, ImageUtil.CreateSprite(obj.FramePath, new Rect(0, 0, BastWidth, BastWidth)));
                }
                frameImage.sprite = frameDic[obj.Size];
                if (obj.IsAllowUse)
                {
                    officalImage.gameObject.SetActive(officalModelToggle.isOn);
                    previewMask.gameObject.SetActive(officalModelToggle.isOn);
                    previewImage.gameObject.SetActive(!officalModelToggle.isOn);
                    officalModelToggle.gameObject.SetActive(true);
                    if (!officalDic.ContainsKey(obj.MashPath))
                    {
                        officalDic.Add(obj.MashPath, ImageUtil.CreateSprite(obj.MashPath, new Rect(0, 0, BastWidth, BastWidth)));
                    }
                    officalImage.sprite = officalDic[obj.MashPath];
                }
                else
                {
                    officalModelToggle.gameObject.SetActive(false);
                    officalImage.gameObject.SetActive(false);
                    previewImage.gameObject.SetActive(true);
                    previewMask.gameObject.SetActive(false);
                }
                Load(obj.MattePath, HanderMasking);
                return;
        }
    }

    /// <summary>
    /// Only the toggle being switched on acts. Decoration has no official overlay, so the overlay
    /// toggle and image are hidden and the plain preview shown.
    /// </summary>
    void OnDecorte(bool arg0)
    {
        if (arg0)
        {
            currentModelType = ModelType.Decorte;
            if (lastDecorteItem != null)
            {
                currentItem = lastDecorteItem;
                SetItem(lastDecorteItem);
            }
            OnSwich();
            officalModelToggle.gameObject.SetActive(false);
            officalImage.gameObject.SetActive(false);
            previewImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Switches the lists first, then restores the last physics item; officalImage follows the
    /// overlay toggle.
    /// </summary>
    void OnPhysics(bool arg0)
    {
        if (arg0)
        {
            currentModelType = ModelType.Physics;
            OnSwich();
            if (lastPhysicItem != null)
            {
                currentItem = lastPhysicItem;
                SetItem(lastPhysicItem);
            }
            if (officalModelToggle.isOn)
            {
                officalImage.gameObject.SetActive(true);
            }
            else
            {
                officalImage.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Same flow as OnPhysics for the boss list and the last boss item.
    /// </summary>
    void OnBoss(bool arg0)
    {
        if (arg0)
        {
            currentModelType = ModelType.Boss;
            OnSwich();
            if (lastBossItem != null)
            {
                currentItem = lastBossItem;
                SetItem(lastBossItem);
            }
            if (officalModelToggle.isOn)
            {
                officalImage.gameObject.SetActive(true);
            }
            else
            {
                officalImage.gameObject.SetActive(false);
            }
        }
    }

    void OnClose()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
        Hide();
    }

    void OnHelp()
    {

    }

    /// <summary>
    /// Shows only the item list of currentModelType and hides the other two.
    /// </summary>
    void OnSwich()
    {
        switch (currentModelType)
        {
            case ModelType.Physics:
                foreach (var item in physicsList)
                {
                    item.gameObject.SetActive(true);
                }
                foreach (var item in decorteList)
                {
                    item.gameObject.SetActive(false);
                }
                foreach (var item in bossList)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            case ModelType.Decorte:
                foreach (var item in physicsList)
                {
                    item.gameObject.SetActive(false);
                }
                foreach (var item in decorteList)
                {
                    item.gameObject.SetActive(true);
                }
                foreach (var item in bossList)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            case ModelType.Boss:
                foreach (var item in physicsList)
                {
                    item.gameObject.SetActive(false);
                }
                foreach (var item in decorteList)
                {
                    item.gameObject.SetActive(false);
                }
                foreach (var item in bossList)
                {
                    item.gameObject.SetActive(true);
                }
                break;
        }
    }
    /// <summary>
    /// Square items use the full 760 frame. Otherwise the longer side gets 760 and the other scales
    /// in proportion, truncated: a 4×3 item gives a scale of 190, so 760×570.
    /// </summary>
    void UpdateFrameData()
    {
        ActualFrameWidth = BastWidth;
        ActualFrameHeight = BastWidth;
        if (currentItem.Width != currentItem.Height)
        {
            float maxWidth = currentItem.Width > currentItem.Height ? currentItem.Width : currentItem.Height;
            float defaultScale = BastWidth / maxWidth;
            ActualFrameWidth = (int)(defaultScale * currentItem.Width);
            ActualFrameHeight = (int)(defaultScale * currentItem.Height);
        }
    }

    /// <summary>
    /// Captures what the player sees in the frame: the output size minus a border on each side is
    /// sampled one canvas pixel at a time, starting from the frame's bottom-left corner plus a
    /// centring margin, and each sample is looked up in the imported texture. The corners are read
    /// first because the lookup depends on them.
    /// </summary>
    public Texture2D GetImage()
    {
        importImage.rectTransform.GetLocalCorners(inputPosition);
        frameImage.rectTransform.GetWorldCorners(framePositions);
        int flameWidth = frameWidth;
        // With the overlay on and allowed, the item's FrameWidth is added to the 8-pixel border;
        // e.g. FrameWidth 12 on a 760 square leaves 760 - 2 × 20 = 720 pixels.
        if (currentItem.Type == ModelType.Physics || currentModelType == ModelType.Boss)
        {
            if (officalModelToggle.isOn && currentItem.IsAllowUse)
            {
                flameWidth = flameWidth + currentItem.FrameWidth;
            }
        }

        var texture = new Texture2D(ActualFrameWidth - flameWidth * 2, ActualFrameHeight - flameWidth * 2, TextureFormat.ARGB32, false);
        float uiScaleRatio = _gameApplication.AppUiCanvas.GetUiScaleRatio();
        // The centring margin is computed in canvas pixels with integer division and scaled to
        // screen pixels; e.g. a 744-wide capture starts (760 - 744) / 2 = 8 canvas pixels in,
        // which is 16 screen pixels at a ratio of 2.
        Vector3 startPosition = framePositions[0] + new Vector3((BastWidth - texture.width) / 2, (BastWidth - texture.height) / 2, 0) * uiScaleRatio;
        Vector3 tempPosition = startPosition;
        int _x = 0;
        int _y = 0;
        for (_x = 0; _x < texture.width; _x++)
        {
            // y restarts at the bottom for each column, while x advances one step per column.
            _y = 0;
            tempPosition.y = startPosition.y;
            for (; _y < texture.height; _y++)
            {
                texture.SetPixel(_x, _y, ConventLocalPostionToPixelPosition((Vector2)tempPosition));
                // Each output pixel advances one canvas pixel, which is uiScaleRatio screen pixels. The
                // result is therefore captured at canvas resolution, whatever the screen
                // resolution.
                tempPosition += new Vector3(0, uiScaleRatio, 0);
            }
            tempPosition += new Vector3(uiScaleRatio, 0, 0);
        }
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Resamples source to the target size with bilinear filtering at normalised coordinates x /
    /// width and y / height; e.g. column 50 of a 100-wide target reads u = 0.5.
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D tempTexture2D = new Texture2D(targetWidth, targetHeight, source.format, false);
        for (int y = 0; y < tempTexture2D.height; y++)
        {
            for (int x = 0; x < tempTexture2D.width; x++)
            {
                Color color = source.GetPixelBilinear((float)x / tempTexture2D.width, (float)y / tempTexture2D.height);
                tempTexture2D.SetPixel(x, y, color);
            }
        }
        tempTexture2D.Apply();
        return tempTexture2D;
    }

    /// <summary>
    /// Drag callback from ImageDrag: applies the same screen-space delta to the clone by projecting
    /// it to the screen through viewCamera, adding the delta with z zeroed so its depth is kept,
    /// and projecting back.
    /// </summary>
    void Move(Vector3 obj)
    {
        // Before an image is imported there is no clone to move.
        if (!clonePreive) return;
        Vector3 cubeScreenPos = viewCamera.WorldToScreenPoint(clonePreive.transform.position);
        obj.z = 0;
        cubeScreenPos += obj;
        // 将屏幕坐标转换为世界坐标
        clonePreive.transform.position = viewCamera.ScreenToWorldPoint(cubeScreenPos);
    }

    /// <summary>
    /// Builds an orthographic camera at (1000, 1000, 1000) that renders into a (760 - 8)-pixel
    /// square RenderTexture shown by rawImage, and places a sprite of the imported picture one unit
    /// in front of it as the clone that mirrors every edit.
    /// </summary>
    public void CreateCamera(int width, int height, Texture2D texture2D)
    {
        // 创建相机
        GameObject cameraTempGameObject = new GameObject("custom view camera");
        cameraTempGameObject.transform.position = new Vector3(1000f, 1000f, 1000f);
        viewCamera = cameraTempGameObject.AddComponent<Camera>();
        viewCamera.clearFlags = CameraClearFlags.SolidColor;
        viewCamera.orthographic = true;
        viewCamera.orthographicSize = 3.78f;
        // One below the main camera's depth, so this camera renders before it.
        viewCamera.depth = Camera.main.depth - 1;

        viewCamera.targetTexture = new RenderTexture(BastWidth - frameWidth, BastWidth - frameWidth, -2);
        rawImage.texture = viewCamera.targetTexture;

        clonePreive = new GameObject();
        clonePreive.transform.SetParent(viewCamera.gameObject.transform);
        clonePreive.transform.localPosition = new Vector3(0, 0, 1);
        clonePreive.transform.localRotation = Quaternion.identity;
        clonePreive.transform.localScale = Vector3.one;
        clonePreive.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
    }
    // 销毁相机
    void DestroyCamera()
    {
        if (viewCamera)
        {
            UnityEngine.Object.Destroy(viewCamera.gameObject);
        }
    }
}
