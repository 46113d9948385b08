/*
 * Lets the player pick a JPG or PNG from disk, preview it as a tiled background scrolling behind a
 * moving stage, adjust its scale and speed, and save it as a custom background. Root1 and Root2
 * each hold a block of tile clones. Update moves both blocks left, and when one passes -5500 it is
 * moved tempNum cells to the right of the other, so the strip never ends. OnEnable fills the grids
 * with DefaultBgImg tiles. LoadByReadFile replaces them with the imported picture and records
 * dataPath. The sliders and input fields set curScale and curSpeed, and OnSave reads all of this
 * to store the file and raise OnItemSave.
 */
using Newtonsoft.Json;
using Script.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Storage;
using Script.Module.DrassingMirror;
using Script.Module.Stage.StageBackground;
using Script.UILogic.Component;
using System.Collections.Generic;
using System.IO;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundImportView : MonoBehaviour
{
    public Button CloseBtn;
    public Button ImportBtn;

    public Image Img1;
    public Image Img2;

    /// <summary>
    /// Root1 and Root2 hold equal blocks of tile clones laid end to end; whichever falls behind is
    /// moved to the far side of the other.
    /// </summary>
    public Transform Root1;
    public GridLayoutGroup GLG1;


    public GridLayoutGroup GLG2;
    public Transform Root2;

    public Button PreviewBtn;
    public Transform ViewPortRoot;

    /// <summary>
    /// Scrolled left by Update at a fixed 335 units per second, whatever the speed slider says, and
    /// swapped ahead of each other once past -10000.
    /// </summary>
    public Transform StageRoot1;
    public Transform StageRoot2;

    public Slider ScaleSld;
    public Slider SpeedSld;

    public InputField ScaleIF;
    public InputField SpeedIF;

    public Button SaveBtn;
    public Button HelpBtn;

    /// <summary>
    /// Raised by OnSave with the entry it stored; BackgroundSettingPanel subscribes to add a toggle
    /// for it.
    /// </summary>
    public System.Action<BackgroundInfo> OnItemSave;

    /// <summary>
    /// While true, Update scrolls stage and tiles; Start sets it and OnPreView flips it to pause or
    /// resume.
    /// </summary>
    bool isMove;

    /// <summary>
    /// Speed slider value, kept in 0..1; Update multiplies it by 670, and OnSave stores it doubled.
    /// </summary>
    float curSpeed = 0.5f;
    /// <summary>
    /// Scale slider value, kept in 1..2 by the input field clamp.
    /// </summary>
    float curScale = 1f;

    /// <summary>
    /// Scaled cell width, recomputed from oldWidth on each scale change; it is also the step used
    /// to place one root after the other.
    /// </summary>
    float currentWidth = 1f;

    /// <summary>
    /// Unscaled cell height: the scale handler multiplies it by the slider value for the grid but
    /// never writes the result back.
    /// </summary>
    float currentHeight = 1f;

    /// <summary>
    /// Unscaled cell size from the loaded picture or the default in OnEnable; every scale change
    /// starts from these.
    /// </summary>
    float oldWidth = 1f;
    float oldHeight = 1f;

    /// <summary>
    /// Tile clones under Root1 and Root2, kept so the next rebuild can destroy them first.
    /// </summary>
    List<GameObject> ItemList1 = new List<GameObject>();
    List<GameObject> ItemList2 = new List<GameObject>();


    /// <summary>
    /// Whole cells between the two roots; the gap placed between their x positions is tempNum *
    /// currentWidth.
    /// </summary>
    int tempNum = 1;
    public HelpView HelpView;

    /// <summary>
    /// Template cloned into both grids in OnEnable, before any picture is imported.
    /// </summary>
    public Image DefaultBgImg;

    public Text TextureName;

    /// <summary>
    /// Path of the last picture that passed LoadByReadFile's checks; while it is empty, OnSave does
    /// nothing.
    /// </summary>
    string dataPath;
    /// <summary>
    /// Wires all controls; isMove starts true, so the preview scrolls as soon as the view starts.
    /// </summary>
    private void Start()
    {
        CloseBtn.onClick.AddListener(OnClose);
        ImportBtn.onClick.AddListener(OnImport);
        PreviewBtn.onClick.AddListener(OnPreView);
        SaveBtn.onClick.AddListener(OnSave);
        HelpBtn.onClick.AddListener(OnHelp);
        ScaleSld.onValueChanged.AddListener(OnScaleSliderValueChange);
        SpeedSld.onValueChanged.AddListener(OnSpeedSliderValueChange);
        ScaleIF.onValueChanged.AddListener(OnScaleInputValueChange);
        SpeedIF.onValueChanged.AddListener(OnSpeedInputValueChange);
        isMove = true;
    }

    /// <summary>
    /// Clamps typed text to 0..1 before driving the slider. Empty or non-numeric text is
    /// ignored until a number is entered.
    /// </summary>
    private void OnSpeedInputValueChange(string value)
    {
        float parsed;
        if (!float.TryParse(value, out parsed))
        {
            return;
        }
        if (float.Parse(value) > 1)
        {
            value = 1.ToString();
        }
        if (float.Parse(value) < 0)
        {
            value = 0.ToString();
        }
        // Writing the clamped text back replaces out-of-range input; setting the slider then fires
        // OnSpeedSliderValueChange, which updates curSpeed.
        SpeedIF.text = value;
        SpeedSld.value = float.Parse(value);
    }

    /// <summary>
    /// Same clamp as the speed field but to 1..2: typing 3 yields 2 and 0.5 yields 1. The slider
    /// change then rescales the grids through OnScaleSliderValueChange.
    /// </summary>
    private void OnScaleInputValueChange(string value)
    {
        float parsed;
        if (!float.TryParse(value, out parsed))
        {
            return;
        }
        if (float.Parse(value) > 2)
        {
            value = 2.ToString();
        }
        if (float.Parse(value) < 1)
        {
            value = 1.ToString();
        }
        ScaleIF.text = value;
        ScaleSld.value = float.Parse(value);
    }

    private void OnHelp()
    {
        HelpView.OnShow();
    }

    /// <summary>
    /// Runs for slider drags and for values set by the input handler; it echoes the value into the
    /// field.
    /// </summary>
    private void OnSpeedSliderValueChange(float speed)
    {
        SpeedIF.text = speed.ToString();
        curSpeed = speed;
    }

    private void OnPreView()
    {
        BackgroundInfo backgroundInfo = new BackgroundInfo();
        isMove = !isMove;
    }

    /// <summary>
    /// Rescales both grids from the unscaled size and moves one root so the strips stay adjacent.
    /// Example: oldWidth 765.4486 at scale 2 gives currentWidth 1530.8972 and tempNum
    /// (int)(4880/1530.8972) = 3, so one root is set 3 × 1530.8972 ≈ 4592.69 past the other. Only
    /// cell sizes change; the tile count built at load stays.
    /// </summary>
    private void OnScaleSliderValueChange(float fScale)
    {
        ScaleIF.text = fScale.ToString();
        curScale = fScale;
        currentWidth = oldWidth * fScale;
        GLG1.cellSize = new Vector2(currentWidth, currentHeight * fScale);
        GLG2.cellSize = new Vector2(currentWidth, currentHeight * fScale);
        tempNum = (int)(4880 / currentWidth);
        // The root with the smaller x leads and stays put; the other is moved after it.
        if (Root1.localPosition.x < Root2.localPosition.x)
        {
            Root2.localPosition = new Vector3(Root1.localPosition.x + tempNum * currentWidth, Root1.localPosition.y, Root1.localPosition.z);
        }
        else
        {
            Root1.localPosition = new Vector3(Root2.localPosition.x + tempNum * currentWidth, Root1.localPosition.y, Root1.localPosition.z);
        }
    }

    private void OnClose()
    {
        this.Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each time the view is shown, rebuilds the preview with default tiles and opens the
    /// DrassingMirror module with fixed ids and "run"; OnDisable closes it.
    /// </summary>
    private void OnEnable()
    {
        int[] clothesIds = new int[0];
        clothesIds = new int[] { 520003, 520006, 520001, 520004, 520002 };
        GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(510003, clothesIds, "run");
        GLG1 = Root1.GetComponent<GridLayoutGroup>();
        GLG2 = Root2.GetComponent<GridLayoutGroup>();
        curSpeed = 0.5f;
        curScale = 1f;
        SpeedIF.text = curSpeed.ToString();
        ScaleIF.text = curScale.ToString();
        // Setting the sliders may fire their handlers with the previous sizes; the cell sizes and
        // root positions set below replace whatever those handlers wrote.
        SpeedSld.value = curSpeed;
        ScaleSld.value = curScale;
        oldWidth = 765.4486f;
        oldHeight = 430.56485f;
        currentWidth = 765.4486f;
        currentHeight = 430.56485f;
        // One more than the whole cells fitting in 5120 by 2880: 5120/765.4486 ≈ 6.69 gives col 7
        // and 2880/430.56485 ≈ 6.69 gives row 7, so 49 tiles per grid, with tempNum = 6.
        int col = (int)(5120f / currentWidth + 1);
        int row = (int)(2880f / currentHeight + 1);
        tempNum = (int)(5120 / currentWidth);
        GLG1.cellSize = new Vector2(currentWidth, currentHeight);
        GLG2.cellSize = new Vector2(currentWidth, currentHeight);
        int count = col * row;
        // Tiles from an earlier show or import are destroyed before the grids are rebuilt.
        foreach (var item in ItemList1)
        {
            Destroy(item);
        }
        ItemList1.Clear();
        for (int i = 0; i < count; i++)
        {
            var go = Instantiate(DefaultBgImg);
            go.gameObject.SetActive(true);
            go.transform.SetParent(Root1, false);
            ItemList1.Add(go.gameObject);
        }
        foreach (var item in ItemList2)
        {
            Destroy(item);
        }
        ItemList2.Clear();
        for (int i = 0; i < count; i++)
        {
            var go = Instantiate(DefaultBgImg);
            go.gameObject.SetActive(true);
            go.transform.SetParent(Root2, false);
            ItemList2.Add(go.gameObject);
        }
        // Root1 starts at x 0 and Root2 tempNum cells to its right, here 6 × 765.4486 ≈ 4592.69.
        Root1.localPosition = new Vector3(0, Root1.localPosition.y, Root1.localPosition.z);
        Root2.localPosition = new Vector3(Root1.localPosition.x + tempNum * currentWidth, Root1.localPosition.y, Root1.localPosition.z);
    }

    private void OnDisable()
    {
        GameManager.GetInstance().GetModule<DrassingMirror>().CloseMirror();
    }

    /// <summary>
    /// Distances are scaled by Time.deltaTime, so speed does not depend on frame rate. Tiles move
    /// at 670 × curSpeed units per second; at the default 0.5 that is 335, the same as the stage.
    /// </summary>
    private void Update()
    {
        if (isMove)
        {
            StageRoot1.localPosition = new Vector3(StageRoot1.localPosition.x - 335f * Time.deltaTime, StageRoot1.localPosition.y, StageRoot1.localPosition.z);
            StageRoot2.localPosition = new Vector3(StageRoot2.localPosition.x - 335f * Time.deltaTime, StageRoot2.localPosition.y, StageRoot2.localPosition.z);
            // With else if, at most one stage root jumps per frame, landing 6432 to the right of
            // the other.
            if (StageRoot1.localPosition.x < -10000)
            {
                StageRoot1.localPosition = new Vector3(StageRoot2.localPosition.x + 6432, StageRoot1.localPosition.y, StageRoot1.localPosition.z);
            }
            else if (StageRoot2.localPosition.x < -10000)
            {
                StageRoot2.localPosition = new Vector3(StageRoot1.localPosition.x + 6432, StageRoot1.localPosition.y, StageRoot1.localPosition.z);
            }
            Root1.localPosition = new Vector3(Root1.localPosition.x - 670f * curSpeed * Time.deltaTime, Root1.localPosition.y, Root1.localPosition.z);
            Root2.localPosition = new Vector3(Root2.localPosition.x - 670f * curSpeed * Time.deltaTime, Root2.localPosition.y, Root2.localPosition.z);

            // A tile root past -5500 is moved tempNum cells after the other; the return makes the
            // other root's check wait until the next frame.
            if (Root1.localPosition.x < -5500)
            {
                Root1.localPosition = new Vector3(Root2.localPosition.x + tempNum * currentWidth, Root1.localPosition.y, Root1.localPosition.z);
                return;
            }
            if (Root2.localPosition.x < -5500)
            {
                Root2.localPosition = new Vector3(Root1.localPosition.x + tempNum * currentWidth, Root1.localPosition.y, Root1.localPosition.z);
            }
        }
    }
    /// <summary>
    /// Opens a native file dialog through OpenFileDlg and passes the chosen path to LoadByReadFile.
    /// The file and title buffers are blank strings whose lengths (256 and 64) go into maxFile and
    /// maxFileTitle, and structSize must hold the struct's marshalled size.
    /// </summary>
    private void OnImport()
    {
        Script.WindowsInteractive.OpenFileName ofn = new Script.WindowsInteractive.OpenFileName();
        ofn.structSize = System.Runtime.InteropServices.Marshal.SizeOf(ofn);
        ofn.filter = "图片文件(*.jpg*.png)\0*.jpg;*.png";
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        ofn.initialDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
        ofn.title = "选择图片";
        ofn.defExt = "JPG";
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;
        Script.WindowsInteractive.OpenFileDlg.OpenFileSelectDialog(ofn, file => LoadByReadFile(file.file));
    }
    /// <summary>
    /// Rejects a missing file, one over 1024 × 1024 bytes, or an extension other than .jpg or .png,
    /// each with an alert that leaves the current preview in place. The extension is lower-cased
    /// first, so .PNG passes.
    /// </summary>
    private void LoadByReadFile(string path)
    {
        if (!File.Exists(path))
        {
            Alert.ShowWithKey("music_select_does_not_exist", AlertShowType.Return);
            return;
        }
        FileInfo fileInfo = new FileInfo(path);
        var size = fileInfo.Length;
        if (size > 1024 * 1024)
        {
            Alert.Show("资源大于1M", AlertShowType.Return);
            return;
        }
        string format = Path.GetExtension(path).ToLower();
        if (format != ".jpg" && format != ".png")
        {
            Alert.Show("只支持jpg和png格式", AlertShowType.Return);
            return;
        }
        // Scale returns to 1 before the new size is computed; any cell sizes the slider handler
        // writes are overwritten below.
        curScale = 1f;
        ScaleSld.value = 1f;
        ScaleIF.text = (1).ToString();
        Sprite ImageSprite = ImageUtil.CreateSprite(File.ReadAllBytes(path), 300, 300);
        // Cell size is the texture size divided by 1.672222, so a 1280 × 720 texture gives about
        // 765.45 × 430.57.
        oldWidth = ImageSprite.texture.width / 1.672222f;
        oldHeight = ImageSprite.texture.height / 1.672222f;
        currentWidth = ImageSprite.texture.width / 1.672222f;
        currentHeight = ImageSprite.texture.height / 1.672222f;
        // Img1 and Img2 act as templates: they get the sprite, are cloned count times, and are
        // then hidden.
        Img1.sprite = ImageSprite;
        Img2.sprite = ImageSprite;
        int col = (int)(5120f / currentWidth + 1);
        int row = (int)(2880f / currentHeight + 1);
        tempNum = (int)(5120 / currentWidth);
        GLG1.cellSize = new Vector2(currentWidth, currentHeight);
        GLG2.cellSize = new Vector2(currentWidth, currentHeight);
        int count = col * row;
        foreach (var item in ItemList1)
        {
            Destroy(item);
        }
        ItemList1.Clear();
        for (int i = 0; i < count; i++)
        {
            var go = Instantiate(Img1);
            go.gameObject.SetActive(true);
            go.transform.SetParent(Root1, false);
            ItemList1.Add(go.gameObject);
        }
        foreach (var item in ItemList2)
        {
            Destroy(item);
        }
        ItemList2.Clear();
        for (int i = 0; i < count; i++)
        {
            var go = Instantiate(Img2);
            go.gameObject.SetActive(true);
            go.transform.SetParent(Root2, false);
            ItemList2.Add(go.gameObject);
        }
        Root1.localPosition = new Vector3(0, Root1.localPosition.y, Root1.localPosition.z);
        Root2.localPosition = new Vector3(Root1.localPosition.x + tempNum * currentWidth, Root1.localPosition.y, Root1.localPosition.z);
        Img1.gameObject.SetActive(false);
        Img2.gameObject.SetActive(false);
        // The picture that passed the checks is the one OnSave stores, under its file name.
        dataPath = path;
        TextureName.text = Path.GetFileName(path);
    }
    /// <summary>
    /// Copies the picture's bytes into the user image folder under background/ with its file name,
    /// creating the folder if needed. It then appends a BackgroundInfo to the stored
    /// custom_background_data list, or starts that list with this entry if no file exists. Saving
    /// the same file name twice adds a second entry with the same ImageName.
    /// </summary>
    private void OnSave()
    {
        if (string.IsNullOrEmpty(dataPath))
        {
            return;
        }
        byte[] bytes = System.IO.File.ReadAllBytes(dataPath);
        string path = LocalStorageManager.GetInstance().GetUserImagePath("background");
        DirectoryInfo directoryInfo = new DirectoryInfo(path);
        if (!Directory.Exists(path))
        {
            directoryInfo.Create();
        }
        FileInfo[] files = directoryInfo.GetFiles();
        LocalStorageManager.GetInstance().SaveUserImage(bytes, "background/" + TextureName.text);
        BackgroundInfo bgi = new BackgroundInfo();
        bgi.Scale = curScale;
        // Stored speed is twice the slider value: 0.5 on the slider saves HSpeed 1.
        bgi.HSpeed = curSpeed*2;
        bgi.ImageName = new List<string>(1) { TextureName.text }; ;
        CustomBackgroundData data = new CustomBackgroundData();
        data.Datas = new List<BackgroundInfo>();
        if (!File.Exists(Path.Combine(LocalStorageManager.GetInstance().GetUserDirectory(), "custom_background_data")))
        {
            data.Datas.Add(bgi);
            LocalStorageManager.GetInstance().SaveUserData("custom_background_data", data);
        }
        else
        {
            CustomBackgroundData customBackgroundData = LocalStorageManager.GetInstance().GetUserData<CustomBackgroundData>("custom_background_data");
            customBackgroundData.Datas.Add(bgi);
            LocalStorageManager.GetInstance().SaveUserData("custom_background_data", customBackgroundData);
        }
        Alert.Show("背景已保存", AlertShowType.Return);
        // BackgroundSettingPanel turns this into a new custom toggle.
        OnItemSave.Invoke(bgi);
    }
}
