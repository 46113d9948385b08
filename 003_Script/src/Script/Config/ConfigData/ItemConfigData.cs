/*
 * Indexes item rows by Id once deserialized. GetItemDataById returns the first row with that Id,
 * or null when there is none.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Script.Manager.Config.ConfigData;

namespace Script.Config.ConfigData
{
	/// <summary>
	/// 从tb_item_config sheet过来数据配置,道具配置表
	/// @noticeGroup = NoticeGroupEnmu.IDEA
	/// @dataSource = tb_item_config
	/// </summary>
	public class ItemConfigData : ConfigObject
	{
		public List<ItemData> datas = new List<ItemData>();

		private Dictionary<int,ItemData> dictionary = new Dictionary<int,ItemData>();

		public override void OnAfterDeserialize()
		{
			base.OnAfterDeserialize();
			foreach (ItemData itemData in datas)
			{
				// Repeated Ids are skipped, so only the first row for an Id is ever returned.
				if (!dictionary.ContainsKey(itemData.Id))
				{
					dictionary.Add(itemData.Id,itemData);
				}
			}
		}

		public ItemData GetItemDataById(int id)
		{
			if (dictionary.ContainsKey(id))
			{
				return dictionary[id];
			}
			return null;
		}
	}
}
