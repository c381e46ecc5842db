/*
 * Registers handlers for the standard Undo and Redo commands on the designer's menu command
 * service. Each handler fetches the UndoEngine service at call time and acts only if it is a
 * DesignerUndoEngine.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace WelnoDex
{
    class DesignerMenuCommandService : MenuCommandService
    {
        public DesignerMenuCommandService(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            MenuCommand mc = new MenuCommand(new EventHandler(ExecuteUndo), StandardCommands.Undo);
            this.AddCommand(mc);
            mc = new MenuCommand(new EventHandler(ExecuteRedo), StandardCommands.Redo);
            this.AddCommand(mc);
        }
        void ExecuteUndo(object sender, EventArgs e)
        {
            // The lookup is done per call, so an undo engine added after construction is still
            // found; if none is found, or it is of another type, the command does nothing.
            DesignerUndoEngine undoEngine = GetService(typeof(UndoEngine)) as DesignerUndoEngine;

            if (undoEngine != null)
            {
                undoEngine.DoUndo();
            }
        }
        void ExecuteRedo(object sender, EventArgs e)
        {
            DesignerUndoEngine undoEngine = GetService(typeof(UndoEngine)) as DesignerUndoEngine;
            if (undoEngine != null)
            {
                undoEngine.DoRedo();
            }
        }

    }
}
