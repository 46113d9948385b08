/*
 * Request message carrying an ad id, sent under CmdId.Ads.
 */
using Script.Manager.Net;

namespace Script.Module.Ads
{
    public class AdsID:RequestMessage
    {
        public int id;//广告id
        public override CmdId GetCmdID()
        {
            return CmdId.Ads;
        }
    }
}
