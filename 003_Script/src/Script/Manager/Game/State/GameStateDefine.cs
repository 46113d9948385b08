namespace Script.Manager.Game.State
{
	/// <summary>
	/// 状态定义
	/// </summary>
	public enum GameStateDefine {
		/// <summary>
		/// Empty is 0 and is not a working state; it is what an unset field holds.
		/// </summary>
		Empty = 0,
		/// <summary>
		/// 编辑处理状态
		/// </summary>
		Edit = 1,

		/// <summary>
		/// 编辑游戏处理状态
		/// </summary>
		EditPlay = 2,
		
		/// <summary>
		/// 移动场景处理状态
		/// </summary>
		MoveStage = 3,
		
		/// <summary>
		/// 游戏玩法状态
		/// </summary>
		GamePlay = 4,

		/// <summary>
		/// 进入加载状态
		/// </summary>
		LoadingEnter = 5,
	}
}
