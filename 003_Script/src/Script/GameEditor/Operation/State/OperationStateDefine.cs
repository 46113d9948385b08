namespace Script.GameEditor.Operation.State
{
	/// <summary>
	/// 编辑器操作模式
	/// </summary>
	public enum OperationStateDefine
	{
		/// <summary>
		/// Empty (0) is what an unset field holds; the real modes start at 1.
		/// </summary>
		Empty = 0,
		/// <summary>
		/// 画笔绘制模式
		/// </summary>
		Draw = 1,

		/// <summary>
		/// 橡皮擦模式
		/// </summary>
		Erase = 2,
		
		MultipleChoice = 3,
		
		/// <summary>
		/// 编辑音乐
		/// </summary>
		EditorMusic = 4,
		/// <summary>
		/// 选择状态
		/// </summary>
		Select = 5,
		/// <summary>
		/// 编辑物体
		/// </summary>
		EditObject = 6,
		
		CopyPaste = 7,
	}
}
