/*
 * A page menu entry, whose ToString yields the action's enum name.
 */
namespace Mesa
{
	public class PageAction
	{
		public PageActionType ActionType { get; set; }
		public bool IsFirstInGroup { get; set; }
		public override string ToString() { return ActionType.ToString(); }
	}
}
