using UnityEngine;

/// <summary>
/// Flip-book on a SpriteRenderer: Play shows the frames in order from the first, one every
/// frameTime seconds, looping; Stop halts on the current frame. Nothing advances while the
/// component is disabled.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFrameAnimation : MonoBehaviour
{
    public Sprite[] frames;
    public float frameTime = 0.05f;

    private SpriteRenderer spriteRenderer;
    private int index;
    private float timer;
    private bool isPlaying;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Play()
    {
        index = 0;
        timer = 0;
        isPlaying = frames != null && frames.Length > 0;
        if (isPlaying)
        {
            spriteRenderer.sprite = frames[0];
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
            index = (index + 1) % frames.Length;
            spriteRenderer.sprite = frames[index];
        }
    }
}
