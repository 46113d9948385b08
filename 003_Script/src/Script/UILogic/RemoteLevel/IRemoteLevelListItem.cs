/*
 * A parameterless bool delegate plus a list-item contract returning RemoteLevelInfo and able to
 * Refresh.
 */
using Script.Manager.Level;

namespace Script.UILogic.RemoteLevel
{
    public delegate bool CheckPlayLevel();

    public interface IRemoteLevelListItem
    {
        RemoteLevelInfo GetRemoteLevelInfo();
        void Refresh();
    }
}
