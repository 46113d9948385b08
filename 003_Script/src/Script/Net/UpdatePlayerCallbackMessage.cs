/*
 * Holds a player-update reply. The icon setter sets HasIcon, so HasIcon shows whether icon was
 * ever assigned, even if it was assigned null.
 */
namespace Script.Net
{
    public class UpdatePlayerCallbackMessage
    {
        public bool HasIcon { get; private set; }
        private string _icon;
        public string icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                HasIcon = true;
            }
        }
        public string roleImg;
        public string nickName;
        public string desc;
        public int board;
    }
}
