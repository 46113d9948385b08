/*
 * Cycles loading tips from a config asset, showing a random tip on Show and then a new one every
 * three seconds until Hide. Tips are drawn without replacement, so each unique tip appears once
 * per round before any repeats.
 */
using Script.Config.ConfigData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadPrompt : MonoBehaviour
{
    public Text PromptText;
    List<string> promptTexts = new List<string>();
    List<string> futurePromptTexts = new List<string>();

    private void Awake()
    {
        // Loaded synchronously from Resources; duplicate texts are dropped so a tip listed twice
        // is not shown twice in a round.
        LoadPromptConfigData configData = UnityEngine.Resources.Load<LoadPromptConfigData>("Data/load_prompt_data");
        for (int i = 0; i < configData.datas.Count; i++)
        {
            var text = configData.datas[i].Text;
            if (!promptTexts.Contains(text))
            {
                promptTexts.Add(text);
            }
        }
    }

    private void Start()
    {
    }

    public void Init()
    {
        CheckTime();
    }

    public void Show()
    {
        CheckTime();
        gameObject.SetActive(true);
        // Cancelling first keeps repeated Show calls from stacking timers; the call finds the
        // method by its name string, so renaming CheckTime stops the timer.
        CancelInvoke("CheckTime");
        InvokeRepeating("CheckTime", 3, 3);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        CancelInvoke("CheckTime");
    }

    void CheckTime()
    {
        // When a round is used up it refills from promptTexts. With tips A, B and C, all three
        // appear once in random order before the refill, and the first pick of a new round may
        // repeat the last tip of the old one.
        if (futurePromptTexts.Count <= 0)
        {
            for (int i = 0; i < promptTexts.Count; i++)
            {
                futurePromptTexts.Add(promptTexts[i]);
            }
        }
        if (futurePromptTexts.Count > 0)
        {
            int r = Random.Range(0, futurePromptTexts.Count);
            string text = futurePromptTexts[r];
            if (PromptText)
            {
                PromptText.text = text;
            }
            futurePromptTexts.RemoveAt(r);
        }
    }
}
