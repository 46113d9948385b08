/*
 * Music list that reports every item's file type as Remote; PCFavoriteList overrides this.
 */
using Script.Manager.GameAudio;
using UnityEngine;

namespace Script.UILogic.MusicSelect
{
	public class PCRemoteList : MusicListBase
	{
		protected override void Awake()
		{
			base.Awake();
		}

		protected override AudioFileInfoType FileType(MusicItemBase item)
		{
			return AudioFileInfoType.Remote;
		}

	}
}
