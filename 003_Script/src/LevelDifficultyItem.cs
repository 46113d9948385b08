/*
 * Displays one level difficulty as a localized label and an icon tint, and reports that difficulty
 * through OnDifficultyClick when its button is pressed. SetDifficulty stores the value and
 * refreshes both visuals. Until it is called the item holds None, which gives an empty label and
 * hides the label's parent.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LevelDifficultyItem : MonoBehaviour
{
    public Button Button;

    public Text Text;

    public Image Icon;

    /// <summary>
    /// Assigned by the owner; invoked with the stored difficulty on click, and skipped when null.
    /// </summary>
    public Action<LevelDifficulty> OnDifficultyClick;

    /// <summary>
    /// Stays None until SetDifficulty runs, so a click before that reports None.
    /// </summary>
    private LevelDifficulty m_LevelDifficulty = LevelDifficulty.None;
    
    private void Start()
    {
        if (Button)
        {
            Button.onClick.AddListener(OnItemClick);
        }
    }

    private void OnItemClick()
    {
        OnDifficultyClick?.Invoke(m_LevelDifficulty);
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
    /// The int is cast without a range check; a value with no enum member reaches the default
    /// branches and shows the so-easy text and color.
    /// </summary>
    public void SetDifficulty(int difficulty)
    {
        m_LevelDifficulty = (LevelDifficulty) difficulty;
        Refresh();
    }

    void Refresh()
    {
        if (Text)
        {
            Text.text = GetDifficultyText(m_LevelDifficulty);
            // The parent container is hidden whenever the text is empty (always for None), so no
            // blank badge remains visible.
            if (string.IsNullOrEmpty(Text.text))
            {
                Text.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                Text.transform.parent.gameObject.SetActive(true);
            }
        }
        if(Icon)
            Icon.color = GetDifficultyColor(m_LevelDifficulty);
    }

    /// <summary>
    /// Maps each difficulty to a localization key. None gives an empty string, which Refresh uses
    /// to hide the label, and unmatched values fall back to the so-easy key.
    /// </summary>
    string GetDifficultyText(LevelDifficulty difficulty)
    {
        switch (difficulty)
        {
            case LevelDifficulty.None:
                return "";
            case LevelDifficulty.Soeasy:
                return LocalizationManager.GetTranslation("difficulty_so_easy");
            case LevelDifficulty.Easy:
                return LocalizationManager.GetTranslation("difficulty_easy");
            case LevelDifficulty.Normal:
                return LocalizationManager.GetTranslation("difficulty_normal");
            case LevelDifficulty.Difficult:
                return LocalizationManager.GetTranslation("difficulty_difficult");
            case LevelDifficulty.VeryDifficult:
                return LocalizationManager.GetTranslation("difficulty_very_difficult");
            case LevelDifficulty.Demon:
                return LocalizationManager.GetTranslation("difficulty_demon");
            case LevelDifficulty.Crazy:
                return LocalizationManager.GetTranslation("difficulty_crazy");
            default:
                return LocalizationManager.GetTranslation("difficulty_so_easy");

        }
    }

    /// <summary>
    /// None has no case here, so it gets the default tint, which is the same as Soeasy.
    /// </summary>
    Color GetDifficultyColor(LevelDifficulty difficulty)
    {
        switch (difficulty)
        {
            case LevelDifficulty.Soeasy:
                return new Color(0.46666667f, 0.7647059f, 0.7529412f);
            case LevelDifficulty.Easy:
                return new Color(0.7882353f, 0.69411767f, 0.40784314f);
            case LevelDifficulty.Normal:
                return new Color(0.49019608f, 0.76862746f, 0.49019608f);
            case LevelDifficulty.Difficult:
                return new Color(0.3372549f, 0.63529414f, 0.972549f);
            case LevelDifficulty.VeryDifficult:
                return new Color(0.77254903f, 0.5411765f, 0.3882353f);
            case LevelDifficulty.Demon:
                return new Color(0.6784314f, 0.37254903f, 0.3137255f);
            case LevelDifficulty.Crazy:
                return new Color(0.65882355f, 0.32941177f, 0.56078434f);
            default:
                return new Color(0.46666667f, 0.7647059f, 0.7529412f);
        }
    }
}
