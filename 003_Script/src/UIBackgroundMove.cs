/*
 * Endlessly scrolls a tiled UI background sideways. On first enable it clones its own object twice
 * as child tiles and removes its own Image, so only the clones draw. Each enable lays the tiles
 * side by side again. Every Update shifts the tiles by speed and moves the trailing tile to the
 * leading edge once the first or last tile crosses x = 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBackgroundMove : MonoBehaviour
{
    public float speed;
    private float width;

    private List<RectTransform> rectTransforms = new List<RectTransform>();

    private int count = 2;

    private bool isInit;

    /// <summary>
    /// Subtracted from the tile width so that neighbouring tiles overlap slightly instead of
    /// leaving a seam.
    /// </summary>
    private float error = 0.01f;
    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        OnInit();
        ResetPosition();
    }

    private void OnInit()
    {
        if (isInit)
        {
            return;
        }

        isInit = true;
        // Disabling first means the clones' copies of this component start disabled, so their
        // OnEnable cannot clone again before the deferred Destroy removes them.
        enabled = false;
        width = GetComponent<RectTransform>().rect.width;
        width -= error;
        for (int i = 0; i < count; i++)
        {
            // Cloning happens before the Image is destroyed and before any clone is parented here,
            // so each copy has the Image and no child tiles.
            var go = Instantiate(gameObject);
            Destroy(go.GetComponent<UIBackgroundMove>());
            rectTransforms.Add(go.GetComponent<RectTransform>());
        }

        for (int i = 0; i < rectTransforms.Count; i++)
        {
            rectTransforms[i].SetParent(transform);
        }

        Destroy(GetComponent<Image>());
        enabled = true;
    }

    private void ResetPosition()
    {
        for (int i = 0; i < rectTransforms.Count; i++)
        {
            // Tile 0 sits at -width and tile 1 at 0, covering the visible area plus one width to
            // the left.
            rectTransforms[i].localPosition = new Vector3((i - 1) * width, 0, 0);
        }
    }

    private void OnMove()
    {
        for (int i = 0; i < rectTransforms.Count; i++)
        {
            var rt = rectTransforms[i];
            // Each Update moves the tiles by speed times fixedDeltaTime; with speed 50 and a 0.02
            // s fixed step, that is 1 unit per frame.
            rt.localPosition = rt.localPosition + new Vector3(1, 0, 0) * speed * Time.fixedDeltaTime;
        }

        if (speed > 0)
        {
            // Moving right, with a width of about 100, tiles at -100 and 0 drift until the left
            // one reaches 0. The right tile, now near 100, is then moved to the front at about
            // -100, so the left side stays covered.
            if (rectTransforms[0].localPosition.x >= 0)
            {
                var rt = rectTransforms[rectTransforms.Count - 1];
                rectTransforms.RemoveAt(rectTransforms.Count - 1);
                rectTransforms.Insert(0, rt);
                rectTransforms[0].localPosition = rectTransforms[1].localPosition - new Vector3(1, 0, 0) * width;
            }
        }
        else if (speed < 0)
        {
            // Moving left mirrors this: when the last tile reaches 0, the first tile is moved to
            // the end, one width to its right.
            if (rectTransforms[rectTransforms.Count - 1].localPosition.x <= 0)
            {
                var rt = rectTransforms[0];
                rectTransforms.RemoveAt(0);
                rectTransforms.Add(rt);
                rectTransforms[rectTransforms.Count - 1].localPosition = rectTransforms[rectTransforms.Count - 2].localPosition + new Vector3(1, 0, 0) * width;
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        OnMove();
    }
}
