using System.Windows.Forms;
using System.Drawing;

namespace MesaUtilities
{
	/// <summary>
	/// Summary description for MessageBox_Mesa.
	/// </summary>
	public static class MessageBox_Mesa
	{
		public static DialogResult Show(string msg)
		{
			// The caption falls back to the fixed product title when none is given.
			return Show(msg, "Torlaro");
		}

		public static DialogResult Show(string msg, MessageBoxButtons buttons)
		{
			return Show(msg, "Torlaro", buttons);
		}

		public static DialogResult Show(string msg, string caption)
		{
			return Show(msg, caption, MessageBoxButtons.OK);
		}
		
		public static DialogResult Show(string msg, string caption, MessageBoxButtons buttons)
		{
			return Show(msg, caption, buttons, null);
		}

		/// <summary>
		/// Shows the message in a native Mesa MessageBox
		/// </summary>
		/// <param name="msg">The message</param>
		/// <param name="caption">The caption</param>
		/// <param name="messageBoxButtons">The MessageBoxButtons to use</param>
		/// <param name="image32">Image to be used for the icon</param>
		/// <returns>DialogResult</returns>
		public static DialogResult Show(string msg, string caption, MessageBoxButtons messageBoxButtons, Image image32)
		{
			// Cancel is what callers see if the dialog is never shown.
			DialogResult rslt = DialogResult.Cancel;
			using (Form_MessageBox msgBox = new Form_MessageBox())
			{
				msgBox.Text = caption;
				msgBox.SetButtons(messageBoxButtons);
				msgBox.SetMessage(msg);
				msgBox.Image32 = image32;
				// A newly created form has no parent here, so the dialog always opens centred on
				// the screen.
				if (msgBox.Parent == null)
					msgBox.StartPosition = FormStartPosition.CenterScreen;
				rslt = msgBox.ShowDialog();
			}
			return rslt;
		}
	}
}
