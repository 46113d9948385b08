using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flip-book: Play shows the frames in order from the first, one every frameTime seconds, and Stop
/// halts on the current frame. It plays once unless loop is set. Nothing advances while the
/// component is disabled.
/// </summary>
public abstract class FrameAnimationBase : MonoBehaviour
{
    public Sprite[] frames;
    public float frameTime = 0.05f;
    public bool loop;

    private int index;
    private float timer;
    private bool isPlaying;

    protected abstract void ShowFrame(Sprite frame);

    public void Play()
    {
        index = 0;
        timer = 0;
        isPlaying = frames != null && frames.Length > 0;
        if (isPlaying)
        {
            ShowFrame(frames[0]);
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

            ShowFrame(frames[index]);
        }
    }
}

/// <summary>
/// Flip-book on a UI Image.
/// </summary>
[RequireComponent(typeof(Image))]
public class FrameAnimation : FrameAnimationBase
{
    protected override void ShowFrame(Sprite frame)
    {
        GetComponent<Image>().sprite = frame;
    }
}
