/*
 * Registration reply: account identity, URLs, skins, contacts, cert and a RoleData role record,
 * all fields that the login reply also carries.
 */
namespace Script.Net
{
    public class RegisterCallbackMessage
    {
        public string accName;
        public long accId;
        public string token;
        public string upURL;
        public string downURL;
        public string aSkin;
        public string bSkin;
        public string phone;
        public string email;
        public int cert;
        public RoleData roles;

    }
}
