/*
 * Favorites list that mixes internal and remote tracks and lets the panel update one item by
 * resource id.
 */
using Script.Manager.GameAudio;

namespace Script.UILogic.MusicSelect
{
	public class PCFavoriteList : PCRemoteList
	{
		protected override void Awake()
		{
			base.Awake();
		}

		/// <summary>
		/// Each item reports its own type, unlike the remote list's fixed Remote.
		/// </summary>
		protected override AudioFileInfoType FileType(MusicItemBase item)
		{
			return item.Data.AudioType;
		}
		
		public void SetFavorite(long resId ,bool favorite)
		{
			// Before the list has items, both updates do nothing.
			if (_list == null)
				return;
			var item = _list.Find(e => (e.Data.ResourceId == resId));
			if (item != null)
				item.SetFavorite(favorite);
		}

		public void UpdateItem(IMusicItemData itemDatas)
		{
			if (_list == null)
				return;

			var item = _list.Find(e => (e.Data.ResourceId == itemDatas.ResourceId));
			if (item != null)
				item.UpdateView();
		}

	}
}
