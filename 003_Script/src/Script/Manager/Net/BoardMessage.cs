/*
 * Request messages for a paged board. GetBoardMessage asks for one page of an account's board.
 * DelBoardMessage deletes the entry named by idx and also sends a page number and size.
 */
namespace Script.Manager.Net
{
    public class GetBoardMessage : RequestMessage
    {
        public long accId;
        public int pageNo;
        public int pageSize;

        public GetBoardMessage(long accId, int pageNo, int pageSize)
        {
            this.accId = accId;
            this.pageNo = pageNo;
            this.pageSize = pageSize;
        }
        
        public override CmdId GetCmdID()
        {
            return CmdId.GetBoardMessage;
        }
    }
  
    /// <summary>
    /// idx is a string, unlike the long accId used when fetching a page.
    /// </summary>
    public class DelBoardMessage : RequestMessage
    {
        public string idx;
        public int pageNo;
        public int pageSize;

        public DelBoardMessage(string idx,int pageNo, int pageSize)
        {
            this.idx = idx;
            this.pageNo = pageNo;
            this.pageSize = pageSize;
        }
        
        public override CmdId GetCmdID()
        {
            return CmdId.DelBoardMessage;
        }
    }
}
