// The import wizard's own controls: its trees, its save button and the record navigator of the previews.
using System;
using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Infragistics.Win.Misc;

namespace Mesa.CBImportWizard
{
	/// <summary>
	/// The wizard's trees (import objects, source fields, field mapping): a VirtualTree bound to the wizard's lists.
	/// </summary>
	public class CustomTree : VirtualTree
	{
	}

	/// <summary>
	/// The save button of the mapping pages; its menu (save, save as) is the toolbars manager's popup.
	/// </summary>
	public class MesaDropDownButton : UltraDropDownButton
	{
	}

	/// <summary>
	/// The record the navigator moved to (zero based).
	/// </summary>
	public class NavigationControlEventArgs : EventArgs
	{
		public NavigationControlEventArgs(int index)
		{
			Index = index;
		}

		public int Index { get; private set; }
	}

	/// <summary>
	/// Steps through Count records (first, previous, next, last) and shows "record n of Count";
	/// raises IndexChanged whenever the current record changes.
	/// </summary>
	public class NavigationControl : UserControl
	{
		private readonly Button btnFirst = new Button();
		private readonly Button btnPrevious = new Button();
		private readonly Button btnNext = new Button();
		private readonly Button btnLast = new Button();
		private readonly Label lblPosition = new Label();
		private int count;
		private int currentIndex;

		public event EventHandler<NavigationControlEventArgs> IndexChanged;

		public NavigationControl()
		{
			Button[] buttons = new Button[] { btnFirst, btnPrevious, btnNext, btnLast };
			string[] captions = new string[] { "|<", "<", ">", ">|" };
			int left = 0;
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Text = captions[i];
				buttons[i].Bounds = new Rectangle(left, 0, 28, 22);
				left += 28;
				if (i == 1)
				{
					lblPosition.Bounds = new Rectangle(left, 0, 110, 22);
					lblPosition.TextAlign = ContentAlignment.MiddleCenter;
					left += 110;
				}
			}
			btnFirst.Click += delegate { GoToFirst(); };
			btnPrevious.Click += delegate { SetIndex(currentIndex - 1); };
			btnNext.Click += delegate { SetIndex(currentIndex + 1); };
			btnLast.Click += delegate { SetIndex(count - 1); };
			Controls.AddRange(new Control[] { btnFirst, btnPrevious, lblPosition, btnNext, btnLast });
			Size = new Size(left, 22);
			UpdateDisplay();
		}

		/// <summary>The number of records; setting it keeps the current record within range.</summary>
		public int Count
		{
			get { return count; }
			set
			{
				count = Math.Max(0, value);
				if (currentIndex >= count)
				{
					currentIndex = Math.Max(0, count - 1);
				}
				UpdateDisplay();
			}
		}

		public int CurrentIndex
		{
			get { return currentIndex; }
		}

		public void GoToFirst()
		{
			SetIndex(0, true);
		}

		public void SetIndex(int index)
		{
			SetIndex(index, false);
		}

		private void SetIndex(int index, bool notifyAlways)
		{
			if (index > count - 1)
			{
				index = count - 1;
			}
			if (index < 0)
			{
				index = 0;
			}
			bool changed = index != currentIndex;
			currentIndex = index;
			UpdateDisplay();
			if ((changed || notifyAlways) && IndexChanged != null)
			{
				IndexChanged(this, new NavigationControlEventArgs(currentIndex));
			}
		}

		private void UpdateDisplay()
		{
			lblPosition.Text = count == 0 ? "No records" : string.Format("Record {0:N0} of {1:N0}", currentIndex + 1, count);
			btnFirst.Enabled = btnPrevious.Enabled = currentIndex > 0;
			btnNext.Enabled = btnLast.Enabled = currentIndex < count - 1;
		}
	}
}
