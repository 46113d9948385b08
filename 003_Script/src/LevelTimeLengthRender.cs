/*
 * Draws numbered distance labels along the level's x axis. It creates one TextMesh every 10 world
 * units up to DefaultColumnCount, labelled i/10, and keeps the list sorted by x so index 0 is the
 * leftmost label and the last entry is the rightmost. While shown, Update moves one label per
 * frame from one end to the other as the camera scrolls.
 */
using System.Collections.Generic;
using System.Linq;
using Script.Manager.Game;
using UnityEngine;

public class LevelTimeLengthRender : MonoBehaviour
{
    private List<TextMesh> pooledTextMeshes;
    private int textMeshIndex;
    private int columnCount;
    private float screenWidthInWorldSpace;
    /// <summary>
    /// Set by Show and cleared by Hide; Update does nothing while it is false.
    /// </summary>
    private bool shouldUpdateTextMesh;

    private void Awake()
    {
        pooledTextMeshes = new List<TextMesh>();
    }

    public void GenerateDistanceTags()
    {
        // Clears first so a repeated Show does not stack duplicate labels.
        ClearDistanceTags();

        textMeshIndex = 0;
        columnCount = 0;

        // Needs an orthographic main camera: size 5 with aspect 16/9 gives a view 10 high and
        // about 17.78 wide.
        var screenHeightInWorldSpace = Camera.main.orthographicSize * 2;
        screenWidthInWorldSpace = screenHeightInWorldSpace * Camera.main.aspect;

        var length = GameManager.GetInstance().GetApplication().GameApplicationConfig.StageConfigData.DefaultColumnCount;
        // With DefaultColumnCount 35, labels "0" to "3" are placed at x=0, 10, 20 and 30.
        for (int i = 0; i < length; i += 10)
        {
            GameObject go = new GameObject(columnCount.ToString());
            go.transform.parent = transform;
            go.transform.position = new Vector3(i, 1.5f, 0);
            go.SetActive(true);

            var tm = go.AddComponent<TextMesh>();
            tm.fontSize = 62;
            tm.tabSize = 4;
            tm.characterSize = 0.2f;
            tm.anchor = TextAnchor.MiddleCenter;
            tm.alignment = TextAlignment.Center;
            tm.text = (i / 10).ToString();
            pooledTextMeshes.Add(tm);

            columnCount = i;
        }
    }

    public void Show()
    {
        shouldUpdateTextMesh = true;
        GenerateDistanceTags();
    }

    public void Hide()
    {
        shouldUpdateTextMesh = false;
        ClearDistanceTags();
    }

    private void Update()
    {
        if (!shouldUpdateTextMesh)
            return;

        // Update needs at least one label, because it reads index 0 and the last entry.
        var screenLeftX = Camera.main.transform.position.x - screenWidthInWorldSpace / 2;
        // When the leftmost label is more than half a screen width left of the view's left edge,
        // it moves 10 units past the rightmost label and takes the next number, e.g. rightmost "3"
        // at x=30 gives "4" at x=40.
        if (pooledTextMeshes[0].transform.position.x + screenWidthInWorldSpace / 2 < screenLeftX)
        {
            var position = pooledTextMeshes[pooledTextMeshes.Count - 1].transform.position;
            position.x += 10;

            pooledTextMeshes[0].transform.position = position;
            pooledTextMeshes[0].text = (int.Parse(pooledTextMeshes[pooledTextMeshes.Count - 1].text) + 1).ToString();

            SortTextMeshes();
        }
        else if (screenLeftX < pooledTextMeshes[0].transform.position.x - screenWidthInWorldSpace / 2)
        {
            // The reverse case: the rightmost label moves 10 units left of the leftmost and takes
            // the number one lower.
            var position = pooledTextMeshes[pooledTextMeshes.Count - 1].transform.position;
            position.x = pooledTextMeshes[0].transform.position.x - 10;

            pooledTextMeshes[pooledTextMeshes.Count - 1].transform.position = position;
            pooledTextMeshes[pooledTextMeshes.Count - 1].text =
                (int.Parse(pooledTextMeshes[0].text) - 1).ToString();

            SortTextMeshes();
        }
    }

    /// <summary>
    /// Re-sorting restores the rule that index 0 is leftmost after a label moves.
    /// </summary>
    private void SortTextMeshes()
    {
        pooledTextMeshes = pooledTextMeshes
            .OrderBy(item => item.transform.position.x).ToList();
    }

    public void ClearDistanceTags()
    {
        // Destroy takes effect at the end of the frame, but the list is emptied at once so Update
        // and a new generation never see the old labels.
        pooledTextMeshes.ForEach(obj => Destroy(obj.gameObject));
        pooledTextMeshes.Clear();
    }
}
