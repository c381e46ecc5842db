using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace WelnoDex
{
	/// <summary>
	/// Undo engine of a design surface: keeps the finished undo units on an undo and a redo stack
	/// for the Undo and Redo commands.
	/// </summary>
	public class DesignerUndoEngine : UndoEngine
	{
		private readonly Stack<UndoUnit> _undoStack = new Stack<UndoUnit>();
		private readonly Stack<UndoUnit> _redoStack = new Stack<UndoUnit>();

		public DesignerUndoEngine(IServiceProvider provider)
			: base(provider)
		{
		}

		public void DoUndo()
		{
			if (_undoStack.Count == 0) return;
			UndoUnit unit = _undoStack.Pop();
			unit.Undo();
			_redoStack.Push(unit);
		}

		public void DoRedo()
		{
			if (_redoStack.Count == 0) return;
			UndoUnit unit = _redoStack.Pop();
			unit.Undo();
			_undoStack.Push(unit);
		}

		protected override void AddUndoUnit(UndoUnit unit)
		{
			_undoStack.Push(unit);
			_redoStack.Clear();
		}
	}
}
