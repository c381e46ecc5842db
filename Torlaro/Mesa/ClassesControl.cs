/*
 * A drop-down control that shows a checkbox tree of classes under a read-only text editor, and
 * converts the checked nodes to and from a comma-separated list of integer ids. FromArgs sets each
 * node's check from the list, and ToArgs walks the tree depth-first to collect checked ids.
 * ToString builds the editor's display text from the checked nodes. Each check change raises
 * ValueChanged and then refreshes that text. LoadClasses resets, sorts and sizes the tree, which
 * serves as the editor's drop-down.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using MesaUtilities;
using Infragistics.Win.UltraWinEditors;

namespace Mesa
{
	/// <summary>
	/// Shows a single-line, multi-select control
	/// </summary>
	public class ClassesControl : System.Windows.Forms.UserControl
	{
		#region Event ValueChanged

		public event ClassChangeEventHandler ValueChanged;

		#endregion

		#region Globals

		private int _objectType;

		private MesaApiUi _mesaApiUi;
		private UltraTextEditor textEditor;

		/// <summary>
		/// Caps the drop-down height in rows of 17 pixels, e.g. 12 top-level nodes give 8 × 17 =
		/// 136.
		/// </summary>
		private const int MAXCLASSES = 8;

		#endregion

		#region Designer

		private UltraTree treeClasses;
		private System.ComponentModel.IContainer components;

		public ClassesControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion

		#region Public Methods

		public void SetApi(MesaApiUi mesaApiUi)
		{
			_mesaApiUi = mesaApiUi;
		}

		/// <summary>
		/// Unchecks the node and its whole subtree recursively, and ignores null.
		/// </summary>
		private void ClearNode(UltraTreeNode node)
		{
			if (node != null)
			{
				node.CheckedState = CheckState.Unchecked;
				for (int index = 0; index < node.Nodes.Count; index++)
				{
					ClearNode(node.Nodes[index]);
				}
			}
		}

		private void ClearAll()
		{
			foreach (UltraTreeNode node in treeClasses.Nodes)
			{
				if (treeClasses.Nodes.Count > 0)
				{
					ClearNode(node);
				}
			}
		}
		public void FromArgs(string csvString)
		{
			// Blank or whitespace input unchecks everything. Otherwise every node is rewritten, so
			// nodes missing from the list end up unchecked.
			if (csvString.Trim() == string.Empty)
			{
				ClearAll();
				return;
			}
			string[] strings = csvString.Split(',');
			foreach (UltraTreeNode node in treeClasses.Nodes)
			{
				if (treeClasses.Nodes.Count > 0)
				{
					CheckClasses(node, strings);
				}
			}
		}

		private void CheckClasses(UltraTreeNode node, string[] classes)
		{
			if (node != null)
			{
				node.CheckedState = CheckState.Unchecked;
				foreach (string id in classes)
				{
					// Both sides fall back to 0 when they don't parse, so an unparsable id matches
					// a key "0" or any unparsable key.
					if (MesaUtilsBase.ParseInteger(node.Key, 0) == MesaUtilsBase.ParseInteger(id, 0))
					{
						node.CheckedState = CheckState.Checked;
						break;
					}
				}
				for (int index = 0; index < node.Nodes.Count; index++)
				{
					CheckClasses(node.Nodes[index], classes);
				}
			}
		}

		public string ToArgs()
		{
			StringBuilder strBuild = new StringBuilder();
			foreach (UltraTreeNode node in treeClasses.Nodes)
			{
				if (treeClasses.Nodes.Count > 0)
				{
					strBuild.Append(GetClassArgs(node));
				}
			}
			string classIds = strBuild.ToString();
			// Each checked id is prefixed with ", ", so the first separator is removed, e.g. ", 3,
			// 7" becomes "3, 7". With nothing checked, the result is empty.
			if (classIds.StartsWith(", "))
				classIds = classIds.Substring(2,classIds.Length - 2);
			return classIds;
		}

		private string GetClassArgs(UltraTreeNode node)
		{
			StringBuilder strBuild = new StringBuilder();
			if (node != null)
			{
				if (node.CheckedState == CheckState.Checked)
				{
					// Keys that don't parse give -1 and are skipped, so only non-negative ids are
					// emitted.
					int id = MesaUtilsBase.ParseInteger(node.Key, -1);
					if (id >= 0)
						strBuild.AppendFormat(", {0}", id);
				}
				for (int index = 0; index < node.Nodes.Count; index++)
				{
					strBuild.Append(GetClassArgs(node.Nodes[index]));
				}
			}
			return strBuild.ToString();
		}

		public override string ToString()
		{
			StringBuilder strBuild = new StringBuilder();
			foreach (UltraTreeNode node in treeClasses.Nodes)
			{
				if (treeClasses.Nodes.Count > 0)
				{
					strBuild.Append(GetClassText(node));
				}
			}
			string text = strBuild.ToString();
			// When text starts with a separator, something was checked, so the placeholder below
			// applies only when nothing is checked.
			if (text.IndexOf(", ") == 0)
				return text.Substring(2, text.Length - 2);
			if (text.Trim() == string.Empty)
				text = "<All classes>";
			return text;
		}

		private string GetClassText(UltraTreeNode node)
		{
			StringBuilder strBuild = new StringBuilder();
			if (node != null)
			{
				if (node.CheckedState == CheckState.Checked)
					strBuild.AppendFormat(", {0}", node);
				for (int index = 0; index < node.Nodes.Count; index++)
				{
					strBuild.Append(GetClassText(node.Nodes[index]));
				}
			}
			return strBuild.ToString();
		}

		public void LoadClasses(int objecttype)
		{
			_objectType = objecttype;
			treeClasses.Nodes.Clear();
			SortSubtypesTree();
			if (treeClasses.Nodes.Count > 0)
			{
				// Only top-level nodes count toward the height.
				int visibleNodes = treeClasses.Nodes.Count;
				if (visibleNodes > MAXCLASSES)
					visibleNodes = MAXCLASSES;
				treeClasses.Height = visibleNodes * 17;
			}
			// Matches the editor for now; it is widened to the control's client width just before
			// each drop-down.
			treeClasses.Width = textEditor.Width;
		}

		private void UpdateText()
		{
			textEditor.Text = ToString();
		}

		#endregion

		#region Events

		private void OnTreeClassesAfterCheck(object sender, NodeEventArgs e)
		{
			// Listeners run before the display text is refreshed.
			if (ValueChanged != null)
				ValueChanged(sender, e);
			UpdateText();
		}

		#endregion

		#region Helpers

		private void SortSubtypesTree()
		{
			SortSubtypesTree(treeClasses.Nodes);
			if (treeClasses.Nodes.Count > 0
				&& treeClasses.Nodes.Exists("0"))
			{
				// After sorting, the node keyed "0" is moved to the end of the top level.
				UltraTreeNode nullNode = treeClasses.Nodes["0"];
				treeClasses.Nodes.RemoveAt(nullNode.Index);
				treeClasses.Nodes.Add(nullNode);
			}
		}
		private void SortSubtypesTree(TreeNodesCollection nodes)
		{
			// When a later node's text compares lower, it is moved to index1 and the rest shift
			// down, so index1 ends with the smallest text. Its children are sorted once that
			// position is settled.
			for (int index1 = 0; index1 < nodes.Count; index1 ++)
			{
				for (int index2 = index1 + 1; index2 < nodes.Count; index2 ++)
				{
					if (nodes[index1].Text.CompareTo(nodes[index2].Text) > 0)
					{
						UltraTreeNode node = nodes[index2];
						nodes.RemoveAt(index2);
						nodes.Insert(index1, node);
					}
				}
				// Sort child nodes
				SortSubtypesTree(nodes[index1].Nodes);
			}
		}

		private void textEditor_BeforeEditorButtonDropDown(object sender, BeforeEditorButtonDropDownEventArgs e)
		{
			treeClasses.Width = this.ClientSize.Width;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.UltraWinTree.Override _override = new Infragistics.Win.UltraWinTree.Override();
			Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
			DropDownEditorButton editorButton = new DropDownEditorButton();
			this.treeClasses = new Infragistics.Win.UltraWinTree.UltraTree();
			this.textEditor = new UltraTextEditor();
			((System.ComponentModel.ISupportInitialize)(this.treeClasses)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditor)).BeginInit();
			this.SuspendLayout();
			// 
			// treeClasses
			// 
			this.treeClasses.Location = new System.Drawing.Point(0, 22);
			this.treeClasses.Name = "treeClasses";
			_override.NodeStyle = Infragistics.Win.UltraWinTree.NodeStyle.CheckBox;
			this.treeClasses.Override = _override;
			this.treeClasses.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
			this.treeClasses.Size = new System.Drawing.Size(151, 129);
			this.treeClasses.TabIndex = 34;
			this.treeClasses.Visible = false;
			this.treeClasses.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.OnTreeClassesAfterCheck);
			// 
			// textEditor
			// 
			appearance.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.textEditor.Appearance = appearance;
			this.textEditor.BackColor = System.Drawing.SystemColors.ControlLightLight;
			editorButton.Control = this.treeClasses;
			this.textEditor.ButtonsRight.Add(editorButton);
			this.textEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.textEditor.Location = new System.Drawing.Point(0, 0);
			this.textEditor.Name = "textEditor";
			this.textEditor.NullText = "None";
			this.textEditor.ReadOnly = true;
			this.textEditor.Size = new System.Drawing.Size(151, 21);
			this.textEditor.TabIndex = 33;
			this.textEditor.Text = "<All classes>";
			this.textEditor.BeforeEditorButtonDropDown += new Infragistics.Win.UltraWinEditors.BeforeEditorButtonDropDownEventHandler(this.textEditor_BeforeEditorButtonDropDown);
			// 
			// ClassesControl
			// 
			this.Controls.Add(this.treeClasses);
			this.Controls.Add(this.textEditor);
			this.Name = "ClassesControl";
			this.Size = new System.Drawing.Size(151, 21);
			((System.ComponentModel.ISupportInitialize)(this.treeClasses)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditor)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
