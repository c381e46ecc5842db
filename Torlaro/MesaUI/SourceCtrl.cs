/*
 * Initialize must hand over the API before ObjectType is set, because setting a new type fills the
 * query combo through it; without the API the combo is not filled. Both radio buttons run
 * OnSourceChanged, which enables the combo only for the query choice and picks its first entry
 * when none is chosen. StoredQueryId and ActivityFilter read the controls each time they are read.
 * SetActivityFilter sets the check boxes and then the type, which shows them.
 */
using System;
using System.Windows.Forms;

using Infragistics.Win.UltraWinEditors;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// Chooses which records of an item type a job takes: all of them or those of a stored query.
    /// For activities the activity filter's inactive/completed options are offered as well.
    /// </summary>
    public class SourceCtrl : UserControl
    {
        /// <summary>
        /// The activity type (ExportForm tests the same literal).
        /// </summary>
        const int ActivityObjectType = 2;

        MesaApiUi _mesaApiUi;
        /// <summary>
        /// Starting at -1 makes the first ObjectType set with any other value load the queries.
        /// </summary>
        int _objectType = -1;
        ActivityFilter _activityFilter;

        private RadioButton rbAll;
        private RadioButton rbQuery;
        private UltraComboEditor cbxQuery;
        private CheckBox chkInactive;
        private CheckBox chkCompleted;

        public SourceCtrl()
        {
            InitializeComponent();
        }

        public void Initialize(MesaApiUi mesaApiUi)
        {
            _mesaApiUi = mesaApiUi;
        }

        /// <summary>
        /// Setting another type refills the stored query list with that type's queries.
        /// </summary>
        public int ObjectType
        {
            get
            {
                return _objectType;
            }
            set
            {
                // Queries are reloaded only when the type changes, so setting the same type keeps
                // the chosen query; the activity check boxes are shown or hidden either way.
                if (value != _objectType)
                {
                    _objectType = value;
                    LoadQueries();
                }
                UpdateActivityOptions();
            }
        }

        /// <summary>
        /// The id of the chosen stored query, or -1 for all records. Setting an id the list lacks
        /// chooses all records.
        /// </summary>
        public int StoredQueryId
        {
            get
            {
                // An id is returned only when the query option is checked and the combo's value is
                // a QueryObject; otherwise the result is -1.
                QueryObject query = rbQuery.Checked ? cbxQuery.Value as QueryObject : null;
                return query != null ? query.ID : -1;
            }
            set
            {
                foreach (Infragistics.Win.ValueListItem item in cbxQuery.Items)
                {
                    QueryObject query = item.DataValue as QueryObject;
                    if (query != null && query.ID == value)
                    {
                        // The item is selected before rbQuery is checked, so OnSourceChanged finds
                        // SelectedIndex set and does not replace it with the first entry.
                        cbxQuery.SelectedItem = item;
                        rbQuery.Checked = true;
                        return;
                    }
                }
                rbAll.Checked = true;
            }
        }

        /// <summary>
        /// The activity filter with the options as checked; null unless the type is the activity type.
        /// </summary>
        public ActivityFilter ActivityFilter
        {
            get
            {
                if (_objectType != ActivityObjectType)
                {
                    return null;
                }
                if (_activityFilter == null)
                {
                    // The filter is created once and the same instance is returned on later reads;
                    // FindInactive and FindCompleted are overwritten from the check boxes on every
                    // read.
                    _activityFilter = new ActivityFilter();
                }
                _activityFilter.FindInactive = chkInactive.Checked;
                _activityFilter.FindCompleted = chkCompleted.Checked;
                return _activityFilter;
            }
        }

        /// <summary>
        /// Switches to the activity type and takes the filter from a stored view's filter options.
        /// </summary>
        public void SetActivityFilter(string filterOptions)
        {
            _activityFilter = new ActivityFilter(filterOptions);
            chkInactive.Checked = _activityFilter.FindInactive;
            chkCompleted.Checked = _activityFilter.FindCompleted;
            // The type is set last so the check boxes become visible; if the type changes,
            // LoadQueries also sets the source back to all records.
            ObjectType = ActivityObjectType;
        }

        private void LoadQueries()
        {
            if (_mesaApiUi != null)
            {
                _mesaApiUi.FillStoredQueryList(_objectType, ref cbxQuery);
            }
            // The query option is disabled when the type has no stored queries.
            rbQuery.Enabled = cbxQuery.Items.Count > 0;
            // Each reload goes back to all records, because the combo's entries have just been
            // replaced.
            rbAll.Checked = true;
        }

        private void UpdateActivityOptions()
        {
            bool activity = _objectType == ActivityObjectType;
            chkInactive.Visible = activity;
            chkCompleted.Visible = activity;
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            cbxQuery.Enabled = rbQuery.Checked;
            // Choosing the query option with nothing picked selects the first query, so
            // StoredQueryId returns a query's id rather than -1.
            if (rbQuery.Checked && cbxQuery.SelectedIndex < 0 && cbxQuery.Items.Count > 0)
            {
                cbxQuery.SelectedIndex = 0;
            }
        }

        private void InitializeComponent()
        {
            this.rbAll = new RadioButton();
            this.rbQuery = new RadioButton();
            this.cbxQuery = new UltraComboEditor();
            this.chkInactive = new CheckBox();
            this.chkCompleted = new CheckBox();
            this.SuspendLayout();
            this.rbAll.Location = new System.Drawing.Point(3, 3);
            this.rbAll.Size = new System.Drawing.Size(300, 20);
            this.rbAll.Text = "&All records";
            this.rbAll.Checked = true;
            this.rbAll.CheckedChanged += new EventHandler(this.OnSourceChanged);
            this.rbQuery.Location = new System.Drawing.Point(3, 26);
            this.rbQuery.Size = new System.Drawing.Size(300, 20);
            this.rbQuery.Text = "Records of the &stored query:";
            this.rbQuery.CheckedChanged += new EventHandler(this.OnSourceChanged);
            this.cbxQuery.Location = new System.Drawing.Point(20, 49);
            this.cbxQuery.Size = new System.Drawing.Size(300, 21);
            this.cbxQuery.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.cbxQuery.Enabled = false;
            this.chkInactive.Location = new System.Drawing.Point(3, 76);
            this.chkInactive.Size = new System.Drawing.Size(150, 20);
            this.chkInactive.Text = "Include &inactive";
            this.chkInactive.Visible = false;
            this.chkCompleted.Location = new System.Drawing.Point(160, 76);
            this.chkCompleted.Size = new System.Drawing.Size(150, 20);
            this.chkCompleted.Text = "Include &completed";
            this.chkCompleted.Visible = false;
            this.Controls.Add(this.rbAll);
            this.Controls.Add(this.rbQuery);
            this.Controls.Add(this.cbxQuery);
            this.Controls.Add(this.chkInactive);
            this.Controls.Add(this.chkCompleted);
            this.Name = "SourceCtrl";
            this.Size = new System.Drawing.Size(333, 103);
            this.ResumeLayout(false);
        }
    }
}
