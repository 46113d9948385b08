/*
 * Lists the user's uploaded levels. Each Reflash sets the type to UPLOAD_OVER, then requests ten
 * levels on page currentPage through GameRequestModule.
 */
using UnityEngine;
using UnityEngine.UI;
using Script.UILogic.RemoteLevel;
using Script.Manager.Game;
using Script.Manager.Net;

namespace Script.UI.RemoteLevel
{
public class UploadedList : LevelList {

    protected override void Reflash() {
        m_RemoteLevelType = SearchCarefullyType.UPLOAD_OVER;
        GetRemoteLevel1Message message = new GetRemoteLevel1Message { type = m_RemoteLevelType.ToString(), sort = 0, pageSize = 10, pageNo = currentPage };
        GameManager.GetInstance().GetModule<Script.Module.GameRequestModule>().GetRemoteLevel(message);
    }
}
}
