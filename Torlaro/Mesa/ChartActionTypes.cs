namespace Mesa
{
	/// <summary>
	/// What a chart menu or ribbon command asks of the selected chart (ChartPageContainerView.DoAction).
	/// </summary>
	public enum ChartActionType
	{
		Find,
		Search,
		Replace,
		Customize,
		Remove,
		Maximize,
		ShowColumnValues,
		ShowHiddenColumns,
		ShowAllColumns,
		cgTreeListView_CustomizeList,
		cgTreeListView_ShowColumnValues,
		cgTreeListView_ShowAllColumns
	}

	/// <summary>
	/// Commands of the chart page menu; Invalid is what an unknown menu tag parses to.
	/// </summary>
	public enum PageActionType
	{
		Invalid,
		NewPage,
		System,
		Hide,
		ShowPages,
		Rename,
		Delete
	}
}
