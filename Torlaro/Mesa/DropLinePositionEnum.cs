namespace Mesa
{
	using System;

	/// <summary>
	/// Specifies the part of the tree node where the node can be dropped.
	/// </summary>
	/// <remarks>This enumeration can have flags logically or'ed together.</remarks>
	[Flags]
	public enum DropLinePositionEnum
	{
		/// <summary>
		/// No drops allowed
		/// </summary>
		None = 0x0000,

		/// <summary>
		/// On drop makes dragged node a child of the target node.
		/// </summary>
		OnNode = 0x0001,

		/// <summary>
		/// On drop makes dragged node a sibling of the target node and above
		/// the target node.
		/// </summary>
		AboveNode = 0x0002,

		/// <summary>
		/// On drop makes dragged node a sibling of the target node and below
		/// the target node.
		/// </summary>
		BelowNode = 0x0004,

		/// <summary>
		/// Allows drops on to the node or above/below the node.
		/// </summary>
		All = OnNode | AboveNode | BelowNode
	}
}
