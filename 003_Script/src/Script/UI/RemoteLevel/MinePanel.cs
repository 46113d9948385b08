/*
 * Hosts the "mine" section through three toggles. Index 0 shows recently played levels and index 1
 * kept levels, both on MineOtherPanel, and index 2 shows UploadedPanel. Toggles must hold at least
 * three entries, and RemoveItemById forwards to both lists.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Script.Manager.Net;
using Script.Manager.GameAudio;
using Script.Manager.Game;
using Script.Module;
using Script.UILogic.RemoteLevel;

namespace Script.UI.RemoteLevel
{
public class MinePanel : MonoBehaviour {

    public Toggle[] Toggles;

    public MineOtherList MineOtherPanel;
    public UploadedList UploadedPanel;

    private void Start() {
        Toggles[0].onValueChanged.AddListener(MineOtherPanel.OnPlayed);
        Toggles[1].onValueChanged.AddListener(MineOtherPanel.OnLiked);
        Toggles[2].onValueChanged.AddListener(UploadedPanel.OnActive);
    }

    public void OnMine(bool isOn) {
        for (int i = 0; i < Toggles.Length; i++) {
            // Selects the first tab. Setting isOn fires the listeners from Start only when the
            // value actually changes, which is why Show calls OnPlayed(true) itself.
            Toggles[i].isOn = i == 0 ? true : false;
        }
        if (isOn) {
            Show();
        } else {
            Hide();
        }
    }

    public void RemoveItemById(string id) {
        MineOtherPanel.RemoveItemById(id);
        UploadedPanel.RemoveItemById(id);
    }

    private void Show() {
        this.gameObject.SetActive(true);
        // Loads the recently played list, and the panel opens with that list visible and the
        // uploaded list hidden.
        MineOtherPanel.OnPlayed(true);
        MineOtherPanel.gameObject.SetActive(true);
        UploadedPanel.gameObject.SetActive(false);
    }

    private void Hide() {
        this.gameObject.SetActive(false);
        // MineOtherPanel is left active and UploadedPanel inactive, matching the state Show sets
        // up.
        MineOtherPanel.gameObject.SetActive(true);
        UploadedPanel.gameObject.SetActive(false);
    }
}
}
