/*
 * Requests a page of levels of type FOCUS: Reflash sends a GetRemoteLevel1Message with sort 0,
 * page size 10 and the current page number through GameRequestModule.
 */
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module;
using Script.UILogic.Common;

namespace Script.UILogic.RemoteLevel
{
    /// <summary>
    /// 关注关卡列表
    /// </summary>
    public class FocusList : LevelList
    {
        protected override void Reflash()
        {
            m_RemoteLevelType = RemoteLevelType.FOCUS;
            var messageObject = new GetRemoteLevel1Message();
            // The server receives the enum member name as the type string.
            messageObject.type = m_RemoteLevelType.ToString();
            messageObject.sort = 0;
            messageObject.pageSize = 10;
            messageObject.pageNo = currentPage;
            GameManager.GetInstance().GetModule<GameRequestModule>().GetRemoteLevel(messageObject);
        }
    }
}
