/*
 * Groups the designed controls by their parent, sorts each group by position and assigns TabIndex
 * 0, 1, 2… in that order, so numbering restarts inside every container.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelnoDex
{
	/// <summary>
	/// Renumbers the tab order of the designed controls by position, within each parent: rows
	/// left to right (AcrossFirst) or columns top to bottom (DownFirst).
	/// </summary>
	public class TabOrderManager
	{
		public enum TabScheme
		{
			AcrossFirst,
			DownFirst
		}

		private readonly ComponentCollection _components;

		public TabOrderManager(ComponentCollection components)
		{
			_components = components;
		}

		public void SetTabOrder(TabScheme scheme)
		{
			Dictionary<Control, List<Control>> byParent = new Dictionary<Control, List<Control>>();
			foreach (IComponent component in _components)
			{
				Control control = component as Control;
				// Components that are not controls, and controls with no parent, are skipped and
				// keep their TabIndex.
				if (control == null || control.Parent == null) continue;
				List<Control> siblings;
				if (!byParent.TryGetValue(control.Parent, out siblings))
				{
					siblings = new List<Control>();
					byParent.Add(control.Parent, siblings);
				}
				siblings.Add(control);
			}

			foreach (List<Control> siblings in byParent.Values)
			{
				siblings.Sort(delegate(Control a, Control b)
				{
					// The primary key is Top for AcrossFirst and Left for DownFirst, and ties fall
					// back to the other coordinate. For example, with AcrossFirst, (Top 10, Left
					// 50), (Top 10, Left 5) and (Top 40, Left 0) get 1, 0 and 2.
					int first = scheme == TabScheme.AcrossFirst ? a.Top.CompareTo(b.Top) : a.Left.CompareTo(b.Left);
					return first != 0 ? first : (scheme == TabScheme.AcrossFirst ? a.Left.CompareTo(b.Left) : a.Top.CompareTo(b.Top));
				});
				for (int i = 0; i < siblings.Count; i++)
					siblings[i].TabIndex = i;
			}
		}
	}
}
