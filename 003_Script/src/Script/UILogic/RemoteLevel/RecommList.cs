/*
 * Recommended-levels list. Reflash sets type 0 and requests page currentPage, 10 per page, sorted
 * with 1, through GameRequestModule. The reply returns through LevelList's event, which matches it
 * by that type.
 */
using Script.Manager.Game;
using Script.Module;
using Script.Net;
using Script.Manager.Net;
namespace Script.UILogic.RemoteLevel
{
    public class RecommList : LevelList
    {
        protected override void Reflash()
        {
            m_RemoteLevelType = 0;
            var message = new GetRemoteLevel1Message()
            {
                type = m_RemoteLevelType.ToString(),
                sort = 1,
                pageSize = 10,
                pageNo = currentPage,
            };
            GameManager.GetInstance().GetModule<GameRequestModule>().GetRemoteLevel(message);
        }
    }
}
