/*
 * Runs a remote level search. Search stores the type and text and shows the list, and each Reflash
 * requests ten results on page currentPage, sending the type as a number string and the text as q.
 * Responses from GameRequestModule reach SetList only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Script.Manager.Game;
using Script.UILogic.RemoteLevel;
using Script.Module;
using Script.Manager.GameAudio;
using DG.Tweening;
using Script.Manager.Net;
using Script.Net;

namespace Script.UI.RemoteLevel
{
public class SearchList : RemoteLevelListBase {
    private int searchType;
    private string searchText = "";

    public void Search(int type, string text) {
        searchType = type;
        searchText = text;

        OnShow();
    }

    private void OnEnable() {
        // Removing the handler before adding it keeps exactly one subscription.
        RemoveListener();
        AddListener();
    }

    protected override void Reflash() {
        GetRemoteLevel1Message message = new GetRemoteLevel1Message { type = searchType.ToString(), q = searchText, pageSize = 10, pageNo = currentPage };
        GameManager.GetInstance().GetModule<Script.Module.GameRequestModule>().GetRemoteLevel(message);
    }

    protected override void UpReflash() {
        currentPage = 0;
        Reflash();
    }

    protected override void DownReflash() {
        // Advances one page at a time until it passes maxPage; past that point loading stops and
        // no request is sent. With maxPage 3 and currentPage 3, the page becomes 4,
        // SetLoading(false) runs, and later calls stay at page 4.
        if (currentPage <= maxPage) {
            currentPage++;
        }
        if (currentPage > maxPage) {
            SetLoading(false);
            return;
        }
        Reflash();
    }

    private void OnDisable() {
        RemoveListener();
    }

    private void AddListener() {
        GameManager.GetInstance().GetModule<Script.Module.GameRequestModule>().OnRemoteLevelCallback += OnRemoteLevelCallback;
    }

    private void RemoveListener() {
        GameManager.GetInstance().GetModule<Script.Module.GameRequestModule>().OnRemoteLevelCallback -= OnRemoteLevelCallback;
    }

    private void OnRemoteLevelCallback(GetRemoteLevelCallbackMessage data) {
        SetList(data);
    }
}
}
