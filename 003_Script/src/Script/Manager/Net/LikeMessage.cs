  
/*
 * Request messages for likes: fetching the player's like data, looking up another player by
 * account id, and liking a player by account id.
 */
namespace Script.Manager.Net
{
    /// <summary>
    /// Carries no fields, so its message body serializes as an empty JSON object.
    /// </summary>
    public class GetLikeMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            return CmdId.GetLikeMessage;
        }
    }

    public class GetOtherPlayerMessage : RequestMessage
    {
        public long accId;
 
        public GetOtherPlayerMessage(long accId)
        {
            this.accId = accId;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.GetOtherPlayerMessage;
        }
    }
    
    public class LikePlayerMessage : RequestMessage
    {
        public long accId;

        public LikePlayerMessage(long accId)
        {
            this.accId = accId;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.LikeMessage;
        }
    }
    
}
