/*
 * Provides tack parameters for each death reason from a serialized list. GetDeathTackItemDatas
 * builds a new dictionary on every call, and the first row for each Death value wins.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;
using Script.Module.Object;
using UnityEngine;

namespace Script.Config.ConfigData
{
	/// <summary>
	/// 死亡TACK位配置
	/// @dataSource = tb_ShotWord
	/// </summary>
	public class DeathTackConfigData : ConfigObject
	{
		public List<DeathTackDataItem> DeathTackDatas;

		public Dictionary<Death,DeathTackDataItem> GetDeathTackItemDatas()
		{
			Dictionary<Death,DeathTackDataItem> deathTackItemDatas = new Dictionary<Death, DeathTackDataItem>();
			foreach (DeathTackDataItem item in DeathTackDatas)
			{
				if (!deathTackItemDatas.ContainsKey(item.deathReason))
				{
					deathTackItemDatas.Add(item.deathReason,item);
				}
			}
			
			return deathTackItemDatas;
		}
		
	}

	[Serializable]
	public class DeathTackDataItem
	{
		/// <summary>
		/// Header only adds a label above these fields in the Unity inspector. The field
		/// initializers give new rows an xOffset of 0, a yOffset range from -10 to 3, a duration of
		/// 3 and a delay of 0.5.
		/// </summary>
		[Header("Death Tack Params")]
		public Death deathReason;
		public float xOffset;
		public float yOffsetMax = 3;
		public float yOffsetMin = -10;
		public float duration = 3;
		public float delay = 0.5f;

	}
}
