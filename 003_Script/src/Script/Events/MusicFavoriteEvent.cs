/*
 * Reports a favorite change for a music resource by its long id and new flag, always under the
 * Favorite name.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class MusicFavoriteEvent : CommonEvent
    {
        public const   string Favorite = "music_select_favorite";
        public long resId;
        public bool isFavorite;        

        public MusicFavoriteEvent(long resId, bool isFavorite) : base(Favorite)
        {
            this.resId = resId;
            this.isFavorite = isFavorite;
        }
    }
}
