using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinEditors;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Dialog for Statistics form.
	/// </summary>
	internal partial class MesaStatisticsForm : Form
	{
		#region Private Variables

		private MRUFormPosition _mruPosition = null;

		private MesaApiUi mesaApiUI = null;

		private bool needToClose = false;

		#endregion // Private Variables
		#region Constructor

		/// <summary>
		/// Creates a new instance of the MesaStatisticsForm.
		/// </summary>
		public MesaStatisticsForm(MesaApiUi mesaApiUI)
		{
			InitializeComponent();

			this.mesaApiUI = mesaApiUI;

			_mruPosition = new MRUFormPosition(this, "DBStatistics");
		}

		#endregion Constructor

		#region Event handlers

		private void MesaStatisticsForm_Load(object sender, System.EventArgs e)
		{
			// Check for permission here as well as from launching menu option
			string msgText = string.Empty;
			// A null API object is treated the same as being logged out.
			if (mesaApiUI == null || mesaApiUI.LoggedIn == false)
			{
				msgText = "User not logged in.";
			}
			else
			{
				// Check for DB Statistics permission
				if (mesaApiUI.VerifyUserPermission(UserPermissions.ManageDatabaseProperties) == false)
				{
					msgText = "You do not have rights to view database statistics.";
				}
			}
			// ...did user pass minimum permissions
			if (string.IsNullOrEmpty(msgText) == false)
			{
				MesaUtils.ShowErrMsg(msgText);
				// Closing is left to the Shown handler, which checks this flag once the form is on
				// screen.
				needToClose = true;
				return;
			}

			DisplayStatistics();
		}

		private void ultrabtnRefresh_Click(object sender, System.EventArgs e)
		{
			DisplayStatistics();
		}

		private void DisplayStatistics()
		{
			// Set wait cursor:
			Cursor.Current = Cursors.WaitCursor;

			if (mesaApiUI != null)
			{
				try
				{
					// Everything is cleared first, so a failed or empty refresh leaves blanks
					// rather than the previous figures.
					gridStats.DataSource = null;
					txtBulk.Text = string.Empty;
					txtFields.Text = string.Empty;
					txtItems.Text = string.Empty;
					txtLinks.Text = string.Empty;
					// The label goes back to showing no count until type rows arrive.
					lblTypes.Text = "Total item types:";

					// Display current data server name (DB name)
					this.Text = "Database Statistics - " + mesaApiUI.CurrentDataServer;

					// Statistics are gathered on the server
					DataSet ds = null;

					mesaApiUI.GetMesaStatistics(out ds);

					// Totals information:
					int cnt = 0;
					DataTable dt = null;
					if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0))
					{
						dt = ds.Tables[0];
						if (dt.Columns.Contains("ItemCount"))
						{
							cnt = MesaUtilsBase.ParseInteger(dt.Rows[0]["ItemCount"], 0);
						}
						// A count of zero leaves the box blank, since its text was cleared above.
						if (cnt > 0)
						{
							// "N0" adds group separators and no decimals, e.g. 12345 shows as
							// "12,345" where the culture groups with commas.
							txtItems.Text = cnt.ToString("N0");
						}

						if (dt.Columns.Contains("LinkCount"))
						{
							cnt = MesaUtilsBase.ParseInteger(dt.Rows[0]["LinkCount"], 0);
						}
						if (cnt > 0)
						{
							txtLinks.Text = cnt.ToString("N0");
						}

						if (dt.Columns.Contains("FieldCount"))
						{
							cnt = MesaUtilsBase.ParseInteger(dt.Rows[0]["FieldCount"], 0);
						}
						if (cnt > 0)
						{
							txtFields.Text = cnt.ToString("N0");
						}

						if (dt.Columns.Contains("BulkCount"))
						{
							cnt = MesaUtilsBase.ParseInteger(dt.Rows[0]["BulkCount"], 0);
						}
						if (cnt > 0)
						{
							txtBulk.Text = cnt.ToString("N0");
						}
					}

					// Item type breakdown:
					if (MesaUtilsBase.DSHasTableAndRowCount(ds, 1, 0))
					{
						dt = ds.Tables[1];
						gridStats.DataSource = dt;
						// Do not default to the first row
						gridStats.ActiveRow = null;

						// This is the number of type rows, not the sum of their counts.
						lblTypes.Text = string.Format("Total item types: {0}", dt.Rows.Count.ToString("N0"));
					}
				}
				catch (Exception exc)
				{
					// Catching here lets the cursor reset below run even when gathering the
					// statistics fails.
					CustomExceptionHandler.HandleException(exc, false, true);
				}
			}

			// Set cursor back to normal:
			Cursor.Current = Cursors.Default;
		}

		private void MesaStatisticsForm_Shown(object sender, EventArgs e)
		{
			// Bail if we never show (lack permissions)
			if (needToClose)
			{
				this.Close();
			}
		}

		#endregion Event handlers

		#region Grid Stuff

		private void gridStats_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			// No selection support
			e.Layout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.None;
			e.Layout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
			e.Layout.Override.CellAppearance.BorderAlpha = Infragistics.Win.Alpha.Transparent;

			// Make sure we can work with the collection
			Infragistics.Win.UltraWinGrid.UltraGridBand band = e.Layout.Bands[0];
			Infragistics.Win.UltraWinGrid.UltraGridColumn column = null;

			// Typecount
			// Right align, format with commas
			if (InfragisticsWork.GetBandColumn(band, "typecount", ref column) == true)
			{
				column.CellActivation = Activation.NoEdit;
				column.Header.Caption = "Total Count";
				column.Format = "N0";
				column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
			}

			// Item Type properties:
			// Icon (hidden)
			if (InfragisticsWork.GetBandColumn(band, "icon", ref column) == true)
			{
				// The raw icon column stays hidden; the picture shown comes from the image manager
				// by ID.
				column.Hidden = true;
			}

			// ID (hidden)
			if (InfragisticsWork.GetBandColumn(band, "id", ref column) == true)
			{
				// ID is hidden but still read in InitializeRow to look up the icon.
				column.Hidden = true;
				column.Header.Caption = "ID";
			}

			// Name (read-only)
			if (InfragisticsWork.GetBandColumn(band, "name", ref column) == true)
			{
				column.CellActivation = Activation.NoEdit;
				column.Header.Caption = "Name";
			}

			// Create image column, we need one to handle the icons.
			if (InfragisticsWork.GetBandColumn(band, "image", ref column) == false)
			{
				column = InfragisticsWork.CreateColumn(band, "image", "Icon");
				column.CellActivation = Activation.Disabled;
				column.DataType = typeof(System.Drawing.Image);
				// Position 0 puts the icon before the data columns.
				column.Header.VisiblePosition = 0;
				column.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;

				// Keep the icon column at a fixed width
				column.AutoSizeMode = ColumnAutoSizeMode.None;
				// This width matches the 32-pixel row height set in InitializeRow, so the large
				// icon fits.
				column.Width = 32;
				column.MaxWidth = 32;
				column.MinWidth = 32;
			}
		}

		/// <summary>
		/// Set formatting for individual rows in the grid.
		/// </summary>
		private void gridStats_InitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
		{
			// Icon column required
			if (e.Row.Cells.Exists("icon") == true)
			{
				// Bump up rollover height to accommodate Icon:
				e.Row.Height = 32;

				// Look up icon by ID
				Image img = null;
				// A missing or non-numeric ID parses to 0 and the row is treated as an unknown
				// type.
				int iID = MesaUtilsBase.ParseInteger(e.Row.Cells["id"].Value, 0);
				if (iID > 0)
				{
					img = mesaApiUI.ImageManager.GetImage(iID, ImageSize.Large);
				}
				else
				{
					// No ID = 'Unknown' value
					e.Row.Cells["name"].Value = "Unknown types";
				}
				// This cell needs the "image" column added in InitializeLayout; unknown types get
				// a null image and show no icon.
				e.Row.Cells["image"].Value = img;
			}
		}

		#endregion Grid Stuff
	} // end class MesaStatisticsForm
} // end namespace Mesa
