using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flip-book on a UI Image: Play shows the frames in order from the first, one every frameTime
/// seconds, and Stop halts on the current frame. It plays once unless loop is set.
/// </summary>
[RequireComponent(typeof(Image))]
public class FrameAnimation : MonoBehaviour
{
    public Sprite[] frames;
    public float frameTime = 0.05f;
    public bool loop;

    private Image image;
    private int index;
    private float timer;
    private bool isPlaying;

    void Awake()
    {
        image = GetComponent<Image>();
    }

    public void Play()
    {
        index = 0;
        timer = 0;
        isPlaying = frames != null && frames.Length > 0;
        if (isPlaying)
        {
            image.sprite = frames[0];
        }
    }

    public void Stop()
    {
        isPlaying = false;
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        timer += Time.deltaTime;
        while (timer >= frameTime)
        {
            timer -= frameTime;
            index++;
            if (index >= frames.Length)
            {
                if (!loop)
                {
                    isPlaying = false;
                    return;
                }

                index = 0;
            }

            image.sprite = frames[index];
        }
    }
}
