using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 活动奖励道具
/// </summary>
public class ActivityRewardItem : MonoBehaviour
{
    public Image Icon;
    public Text Name;
    public Text Num;
    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Show and Hide only toggle the object; callers fill the fields.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
