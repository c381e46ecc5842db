/*
 * Two plain holders, one for chart actions and one for page actions, each pairing an action type
 * with display text and enabled/checked flags; ToString yields the text.
 */
namespace Mesa
{
	public class ActionStatus
	{
		public ChartActionType ActionType { get; set; }
		public string DisplayText { get; set; }
		public bool Enabled { get; set; }
		public bool Checked { get; set; }
		public override string ToString() { return DisplayText; }
	}

	public class PageActionStatus
	{
		public PageActionType ActionType { get; set; }
		public string DisplayText { get; set; }
		public bool Enabled { get; set; }
		public bool Checked { get; set; }
		public override string ToString() { return DisplayText; }
	}
}
