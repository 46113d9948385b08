// Stand-in of the game's server (not rebuilt): the revive command of a run. Its reply's "message" has the shape the
// client's handler parses:
//   ReviveMessage 10029  Script.Net.ReviveCallbackMessage (NewProcessPanel.OnReviveCallback, which then revives at the
//                        last checkpoint): spends the request's points of the player's revive points (roles.relivePoint
//                        in accounts.json) and answers those left; refused when the player has fewer than it asks.
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class ReviveCmd
    {
        public const int ReviveMessage = 10029;
    }

    public partial class GameServer
    {
        private JsonObject DoRevive(AccountRecord account, JsonObject msg)
        {
            int point = Int(msg, "point");
            if (point <= 0 || account.roles.relivePoint < point)
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "revive points: " + account.roles.relivePoint + " of " + point);
            }
            account.roles.relivePoint -= point;
            _store.Save();
            return new JsonObject { ["point"] = account.roles.relivePoint };
        }
    }
}
