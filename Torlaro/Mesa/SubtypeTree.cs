using System.ComponentModel;
using System.Windows.Forms;

using FindObject;
using MesaUtilities;
using Infragistics.Win.UltraWinTree;
using Domain;

namespace Mesa
{
    /// <summary>
    /// This control extends and modifies the functionality of the Infragistics UltraTree control.
    /// This control understands Mesa sub types and adds that capability to the base tree control.
    /// </summary>
    public class SubTypeTree : UltraTree
    {
        #region Member Variables

        private Domain.CBRestRequestManager _requestManager = global::MesaApi.OutlookRequestManager.Instance;
        private MesaSchema schema;
        private bool selectingNode;

        private int objectType;
        private int selectedSubType;
        private System.ComponentModel.IContainer components;
        private bool showClearClass = true;

        #endregion

        /// <summary>
        /// Raised when the sub type is selected.
        /// </summary>
        [Description("Raised when the sub type is selected.")]
        public event SubTypeSelectedEventHandler SubTypeSelected;

        /// <summary>
        /// Gets or sets the objecttype for this tree.
        /// </summary>
        public int ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        /// <summary>
        /// Gets or sets the selected sub type.
        /// </summary>
        public int SelectedSubType
        {
            get { return selectedSubType; }
            set { selectedSubType = value; }
        }

        /// <summary>
        /// Indicates if the tree should contain an entry for "Clear Class".
        /// </summary>
        public bool ShowClearClass
        {
            get { return showClearClass; }
            set { showClearClass = value; }
        }

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public SubTypeTree()
        {
            InitializeComponent();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Sets the Schema to the one passed in.
        /// </summary>
        /// <param name="schema">The enw schema.</param>
        public void SetSchema(MesaSchema schema)
        {
            this.schema = schema;
        }

        /// <summary>
        /// Clears the current sub type list of all nodes.
        /// </summary>
        public void ClearSubTypeList()
        {
            ClearSubTypeList(objectType);
        }

        /// <summary>
        /// Clears the current sub type list of all nodes.
        /// </summary>
        /// <param name="newObjectType">The new object type</param>
        public void ClearSubTypeList(int newObjectType)
        {
            objectType = newObjectType;
            Nodes.Clear();
        }

        /// <summary>
        /// Refreshes the list of sub types.
        /// </summary>
        /// <param name="clear">Bool value whether the list gets cleared beforehand.</param>
        public void RefreshSubTypeList(bool clear)
        {
            if (clear)
            {
                ClearSubTypeList();
            }

            FillSubTypes(Nodes, 0);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Uses the schema to fill all the subtypes.
        /// </summary>
        /// <param name="nodeCollection">The node collection which will hold the new nodes</param>
        /// <param name="subType">The key which the new nodes will contain </param>
        private void FillSubTypes(TreeNodesCollection nodeCollection, int subType)
        {
            // Only an empty collection is filled, so expanding a node again, or refreshing without
            // clearing, never adds duplicate nodes. Nothing loads until a schema is set and
            // objectType is positive.
            if (schema != null && nodeCollection != null && nodeCollection.Count == 0 && objectType > 0)
            {
                // subType 0 asks for the top level; otherwise it is the key of the node being
                // expanded.
                CBKeyValuePair[] subTypes = _requestManager.GetSubTypesForObjectType(objectType, subType,false);

                if (subTypes != null && subTypes.Length > 0)
                {
                    UltraTreeNode node = null;
                    foreach (CBKeyValuePair s in subTypes)
                    {
                        // Node keys are the subtype ids as strings; BeforeExpand and AfterSelect
                        // parse them back to integers.
                        node = nodeCollection.Add(s.Key.ToString(), s.Value);
                        // Restores the stored selection as nodes load, including nodes in levels
                        // loaded later on expand.
                        if (selectedSubType > 0 && MesaUtilsBase.ParseInteger(s.Key, 0) == selectedSubType)
                        {
                            SelectNode(node);
                        }
                    }
                }

                // Only the root level gets the "Clear Class" entry. Its key "0" reports subtype 0
                // when picked.
                if (nodeCollection.ParentNode == null && showClearClass)
                {
                    // Added after the subtypes, so it always appears last at the root.
                    nodeCollection.Add("0", "Clear Class");	
                }
            }
        }

        /// <summary>
        /// Sets the node selected while indicating to the rest of the tree that the selection was
        /// made through code, not the user.
        /// </summary>
        /// <param name="node"></param>
        private void SelectNode(UltraTreeNode node)
        {
            if (node != null)
            {
                // The flag makes AfterSelect skip raising SubTypeSelected, so selecting from code
                // is not reported as a user pick.
                selectingNode = true;
                node.Selected = true;
                selectingNode = false;
            }
        }

        #endregion

        #region Control Events
        private void SubTypeTree_BeforeExpand(object sender, CancelableNodeEventArgs e)
        {
            // Keys that do not parse become 0.
            int subType = MesaUtilsBase.ParseInteger(((Infragistics.Win.UltraWinTree.UltraTreeNode)e.TreeNode).Key, 0);
            // Loads children on demand the first time a node opens. After that the collection is
            // no longer empty, so later expands do nothing.
            FillSubTypes(e.TreeNode.Nodes, subType);
        }

        private void SubTypeTree_AfterSelect(object sender, SelectEventArgs e)
        {
            if (!selectingNode)
            {
                if (e.NewSelections.Count > 0)
                {
                    // The selection type is Extended, so several nodes may be selected; only the
                    // first one is reported.
                    selectedSubType = MesaUtilsBase.ParseInteger(((Infragistics.Win.UltraWinTree.UltraTreeNode)e.NewSelections[0]).Key, 0);
                    if (SubTypeSelected != null)
                    {
                        SubTypeSelected(this, selectedSubType);
                    }
                }
            }
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
        {
            Infragistics.Win.UltraWinTree.Override ultraTreeOverride1 = new Infragistics.Win.UltraWinTree.Override();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.FullRowSelect = true;
            ultraTreeOverride1.AllowCopy = Infragistics.Win.DefaultableBoolean.False;
            ultraTreeOverride1.AllowCut = Infragistics.Win.DefaultableBoolean.False;
            ultraTreeOverride1.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            ultraTreeOverride1.AllowPaste = Infragistics.Win.DefaultableBoolean.False;
            ultraTreeOverride1.LabelEdit = Infragistics.Win.DefaultableBoolean.False;
            ultraTreeOverride1.SelectionType = Infragistics.Win.UltraWinTree.SelectType.Extended;
            this.Override = ultraTreeOverride1;
            this.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
            this.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.SubTypeTree_AfterSelect);
            this.BeforeExpand += new Infragistics.Win.UltraWinTree.BeforeNodeChangedEventHandler(this.SubTypeTree_BeforeExpand);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

	}
}
