/*
 * Requests a page of levels of type UPLOAD: Reflash sends a GetRemoteLevel1Message with sort 0,
 * page size 10 and the current page number through GameRequestModule.
 */
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module;

namespace Script.UILogic.RemoteLevel {
    /// <summary>
    /// 最新关卡列表
    /// </summary>
    public class LatedList : LevelList {
        protected override void Reflash() {
            m_RemoteLevelType = RemoteLevelType.UPLOAD;
            var messageObject = new GetRemoteLevel1Message();
            messageObject.type = m_RemoteLevelType.ToString();
            messageObject.sort = 0;
            messageObject.pageSize = 10;
            messageObject.pageNo = currentPage;

            GameManager.GetInstance().GetModule<GameRequestModule>().GetRemoteLevel(messageObject);
        }
    }
}
