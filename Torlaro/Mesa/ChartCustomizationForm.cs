/*
 * Edits a chart's settings through a dialog: it takes a chart XML string and, when OK is clicked,
 * leaves the updated XML in ChartXML. The constructors host a ChartView in pnlChart and register
 * it with a ChartPageHelper. Load fills the lists, reads the view's settings back through the
 * property setters, and then previews once. Each setter updates its field and its control, and
 * control ValueChanged handlers route user edits back through those setters. Three flags stop
 * previews during bulk updates. SetChartProperties copies the fields into the view's settings, and
 * both preview and Save depend on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolTip;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Core.Primitives;
using Infragistics.UltraChart.Core.Layout;
using Infragistics.UltraChart.Data;
using Infragistics.UltraChart.Data.Series;
using Infragistics.UltraChart.Shared.Styles;
using FindObject;

namespace Mesa
{
	public class ChartCustomizationForm : Form
	{
		private MRUFormPosition mruFormPosition;
		private ChartView torlaroChart;
		private FindObject.FindObject findobject;
		private MesaApiUi mesaApiUi;
		private ChartPageHelper _processor;
		/// <summary>
		/// Object type being charted; zero or less means none is chosen, and EnableControls then
		/// disables the query, category and series lists.
		/// </summary>
		private int chart_ItemType;
		private QueryObject chart_QueryObject;
		private int chart_ItemField;
		private int chart_SeriesField;
		private int chart_ValueField;
		/// <summary>
		/// Starts at 1 to match txtDateInterval, whose initial Value and MinValue are both 1.
		/// </summary>
		private int chart_DateInterval = 1;
		/// <summary>
		/// Starts at None so the first real function assigned through Chart_Function counts as a
		/// change; ValidChart rejects None.
		/// </summary>
		private ChartAggregate chart_Function = ChartAggregate.None;
		private ChartType chart_Style;
		private MesaUtilities.SortDirection sortType;
		/// <summary>
		/// Holds the incoming XML until Load parses it; Save replaces it with the view's XML for
		/// the caller to read.
		/// </summary>
		private string chartXML = String.Empty;
		/// <summary>
		/// sortBy and sortType change only through the sort dialog or the loaded settings, and
		/// reach the chart only in SetChartProperties.
		/// </summary>
		private ChartSortBy sortBy = ChartSortBy.GroupName;

		/// <summary>
		/// True while SetPreviewChartProperties restores settings; AutoPreviewChart returns at once
		/// while it is set.
		/// </summary>
		private bool _loadingPreview = false;
		/// <summary>
		/// Set for the whole of Load so the many setter calls made there don't each redraw the
		/// chart.
		/// </summary>
		private bool _disableAutoPreview = false;
		/// <summary>
		/// Set inside the Chart_ItemType setter so the setters it triggers in cascade don't preview
		/// a half-changed chart.
		/// </summary>
		private bool _changingItemType = false;
		/// <summary>
		/// Minimum size captured on Load; ShowPreview restores it after HidePreview has narrowed
		/// the form.
		/// </summary>
		private Size _orgMinumSize;
		/// <summary>
		/// Width saved by HidePreview so ShowPreview can put the form back to it.
		/// </summary>
		private int _prevWidth;
		/// <summary>
		/// Collapsed width used when the preview is hidden; Load recomputes it from the layout.
		/// </summary>
		private int _fixedWidth = 450;

		private System.ComponentModel.IContainer components = null;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor cboSelectItemType;
		private Infragistics.Win.Misc.UltraButton cmdPreviewChart;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor cboDateUnit;
		private Infragistics.Win.Misc.UltraButton cmdCancel;
		private Infragistics.Win.Misc.UltraButton cmdOK;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor txtTitle;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor cboChartStyle;
		private System.Windows.Forms.GroupBox groupBy;
		private Infragistics.Win.Misc.UltraLabel ultraLabel13;
		private Infragistics.Win.Misc.UltraLabel lblGroupEvery;
		private Infragistics.Win.Misc.UltraLabel ultraLabel1;
		private Infragistics.Win.Misc.UltraLabel ultraLabel2;
		private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager1;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor cboSelectStoredQuery;
		private Infragistics.Win.Misc.UltraLabel ultraLabel5;
		private Infragistics.Win.Misc.UltraLabel ultraLabel3;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor cboSelectItemField;
		private Infragistics.Win.Misc.UltraLabel ultraLabel4;
		private Infragistics.Win.UltraWinEditors.UltraOptionSet optChartFunction;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor cboSelectValueField;
		private System.Windows.Forms.GroupBox groupBox1;
		private Infragistics.Win.Misc.UltraLabel lblSelectFieldToSubTotal;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkAutoPreview;
		private Infragistics.Win.Misc.UltraButton ultraBtnSort;
		private Infragistics.Win.Misc.UltraLabel ultraLblSort;
		private Infragistics.Win.Misc.UltraButton ultraBtnAdvanced;
		private Infragistics.Win.Misc.UltraLabel ultraLblLoading;
		private System.Windows.Forms.PictureBox picLoading;
		private Infragistics.Win.Misc.UltraButton btnQueryBuilder;
		private Infragistics.Win.UltraWinEditors.UltraNumericEditor txtDateInterval;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor cboSeriesField;
		private Infragistics.Win.Misc.UltraLabel labelSeries;
		private Infragistics.Win.Misc.UltraLabel ultraLabel7;
		private Infragistics.Win.Misc.UltraLabel ultraLabel8;
		private System.Windows.Forms.Panel pnlChart;

		/// <summary>
		/// The getter reads the checkbox. The setter syncs the checkbox and stores "true" or
		/// "false" under Charts/AutoPreview. Setting Checked raises chkAutoPreview_CheckedChanged,
		/// which calls this setter again; the equality check stops that second pass from touching
		/// the box.
		/// </summary>
		public bool AutoPreview
		{
			get { return chkAutoPreview.Checked; }
			set
			{
				if (chkAutoPreview.Checked != value)
					chkAutoPreview.Checked = value;

				if (value)
					mesaApiUi.RegistrySetKeyValue("Charts", "AutoPreview", "true");
				else
					mesaApiUi.RegistrySetKeyValue("Charts", "AutoPreview", "false");
			}
		}

		public String Chart_Title
		{
			get { return txtTitle.Text; }
			set { txtTitle.Text = value; }
		}

		/// <summary>
		/// The field is set before the combo, so the combo's ValueChanged re-enters this setter
		/// with an equal value and stops at the first check. A positive type builds a FindObject
		/// and refills the field and query lists. The value field and function are then reset, and
		/// one preview runs after the flag is cleared.
		/// </summary>
		public int Chart_ItemType
		{
			get { return chart_ItemType; }
			set
			{
				if (chart_ItemType != value)
				{
					this._changingItemType = true;
					try
					{
						this.chart_ItemType = value;
						
						this.cboSelectItemType.Value = value;
						// For a type of zero or less findobject stays null, and the Fill methods,
						// which loop over findobject.Fields, are skipped.
						findobject = null;
						if (value > 0)
						{
							this.findobject = new FindObject.FindObject(value, mesaApiUi);
							FillItemTypes(value);
							this.FillStoredQueryCombo();
						}

						// Field ids belong to the previous object type, so the value field is
						// cleared.
						Chart_ValueField = 0;

						// This raises optChartFunction_ValueChanged, which goes through
						// Chart_Function; its preview call does nothing while _changingItemType is
						// set.
						this.optChartFunction.Value = ChartAggregate.Count; //default to count if no value field selected

					}
					catch (Exception e)
					{
						throw e;
					}
					finally
					{
						this._changingItemType = false;
					}

					// Runs after the finally block has cleared the flag, so the whole type change
					// gives a single preview.
					AutoPreviewChart();
					EnableControls();
				}
			}
		}

		/// <summary>
		/// Returns -1 when no query is selected. The setter selects the matching combo entry and
		/// clears the selection when the id is unknown.
		/// </summary>
		public int Chart_StoredQueryID
		{
			get
			{
				if (this.Chart_QueryObject != null)
					return chart_QueryObject.ID;
				else
					return -1;
			}
			set
			{
				SetQueryId(value);
			}
		}

		/// <summary>
		/// Compares by reference; only a different object triggers a preview.
		/// </summary>
		public QueryObject Chart_QueryObject
		{
			get { return chart_QueryObject; }
			set
			{
				if (chart_QueryObject != value)
				{
					this.chart_QueryObject = value;
					this.AutoPreviewChart();
				}
			}
		}

		/// <summary>
		/// A value of zero or less blanks the combo text instead of selecting an entry.
		/// </summary>
		public int Chart_ItemField
		{
			get { return chart_ItemField; }
			set
			{
				if (chart_ItemField != value)
				{
					this.chart_ItemField = value;

					if (this.chart_ItemField > 0)
						this.cboSelectItemField.Value = value;
					else
						this.cboSelectItemField.Text = string.Empty;
					
					// Must run before EnableControls, because ValidChart checks only the date
					// interval and unit when cboDateUnit is enabled.
					ShowDateControls();
					EnableControls();
					this.AutoPreviewChart();
				}
			}
		}

		/// <summary>
		/// Zero and negative values become -1, which is the "None" entry that
		/// FillSeriesFieldsDropdown adds. For example, 0 becomes -1 and is stored only if it
		/// differs. An id missing from the list is not stored. The combo is set to -1 instead, and
		/// its ValueChanged can bring that -1 back into this setter.
		/// </summary>
		public int Chart_SeriesField
		{
			get { return chart_SeriesField; }
			set
			{
				int newValue = value;

				if (newValue <= 0)
					newValue = -1;

				if (chart_SeriesField != newValue)
				{
					if(this.cboSeriesField.Items.ValueList.FindByDataValue(newValue) == null)
					{
						//The requested value isn't in the list. In
						//this case, we default the value to "none"
						//instead of leaving it blank (because in our
						//code, blank/null/zero has an intended
						//function.).
						this.cboSeriesField.Value = -1;
					}
					else
					{
						this.chart_SeriesField = newValue;

						this.cboSeriesField.Value = newValue;
					}

					EnableControls();
					this.AutoPreviewChart();
				}
			}
		}

		/// <summary>
		/// Changes only the stored interval and re-evaluates which controls are enabled.
		/// </summary>
		public int Chart_DateInterval
		{
			get { return chart_DateInterval; }
			set
			{
				if (this.chart_DateInterval != value)
				{
					this.chart_DateInterval = value;
					EnableControls();
				}
			}
		}

		/// <summary>
		/// Has no field of its own; the combo holds the unit as a boxed Int32, and the getter falls
		/// back to Minute when nothing is selected.
		/// </summary>
		public MesaUtilities.DateUnits Chart_DateUnit
		{
			get
			{
				MesaUtilities.DateUnits datepart = MesaUtilities.DateUnits.Minute;

				if (this.cboDateUnit.Value != null)
					datepart = (MesaUtilities.DateUnits)this.cboDateUnit.Value;

				return datepart;
			}
			set
			{
				// Stored as Int32 because cboDateUnit_Init adds its items with Int32 data values,
				// so the lookup finds a match.
				this.cboDateUnit.Value = (Int32)value;
			}
		}

		/// <summary>
		/// SetChartFunction syncs the option set and may fall back to Count. The value-field combo
		/// is enabled only for Sum and Average, because Count needs no field.
		/// </summary>
		public ChartAggregate Chart_Function
		{
			get { return this.chart_Function; }
			set
			{
				if (this.chart_Function != value)
				{
					chart_Function = value;
					SetChartFunction(value);

					switch (value)
					{
						case ChartAggregate.Count: //count
							this.cboSelectValueField.Enabled = false;
							break;
						case ChartAggregate.FieldSubtotal:
						case ChartAggregate.FieldAverage:
							this.cboSelectValueField.Enabled = true;
							break;
						default:
							this.cboSelectValueField.Enabled = false;
							break;
					}

					EnableControls();
				}
			}
		}

		/// <summary>
		/// A value of zero or less blanks the combo text; ValidChart then rejects Sum and Average.
		/// </summary>
		public int Chart_ValueField
		{
			get { return chart_ValueField; }
			set
			{
				if (this.chart_ValueField != value)
				{
					this.chart_ValueField = value;

					if (this.chart_ValueField > 0)
						this.cboSelectValueField.Value = value;
					else
						this.cboSelectValueField.Text = String.Empty;

					EnableControls();
				}
			}
		}

		/// <summary>
		/// Keeps the field, the combo and the hosted view on the same style. The sort label is
		/// rebuilt because some styles can't be sorted.
		/// </summary>
		public ChartType Chart_Style
		{
			get { return this.chart_Style; }
			set
			{

				//If style isn't changing, do nothing.
				if (this.chart_Style != value)
				{
					this.chart_Style = value;

					this.cboChartStyle.Value = this.chart_Style;

					if (this.torlaroChart.ChartType != value)
						this.torlaroChart.ChartType = value;

					EnableControls();
					BuildSortLabel();
				}
			}
		}

		public string ChartXML
		{
			get { return this.chartXML; }
			set { this.chartXML = value; }
		}

		public ChartSortBy SortBy
		{
			get { return this.sortBy; }
			set { this.sortBy = value; }
		}

		public MesaUtilities.SortDirection SortType
		{
			get { return this.sortType; }
			set { this.sortType = value; }
		}

		/// <summary>
		/// The MRUFormPosition is created before the designer layout runs. The ChartView is added
		/// to pnlChart and docked to fill it.
		/// </summary>
		private ChartCustomizationForm()
		{
			this.mruFormPosition = new MRUFormPosition(this, "ChartCustomizationForm");
			InitializeComponent();

            this.torlaroChart = new ChartView();
			this.torlaroChart.Dock = DockStyle.Fill;
			this.pnlChart.Controls.Add(this.torlaroChart);
		}

		/// <summary>
		/// The hosted view is registered with the helper so that PreviewChart can redraw it through
		/// Presenter.ReloadCharts.
		/// </summary>
		public ChartCustomizationForm(string chartXML, MesaApiUi mesaApiUi) : this()
		{
			this.chartXML = chartXML;
			this.mesaApiUi = mesaApiUi;
			
			this._processor = new ChartPageHelper(mesaApiUi, null, this, true, false);
			this._processor.AddChart(this.torlaroChart);
		}

		/// <summary>
		/// Example: groupBy sits at X 15 and is 464 wide, so the collapsed width is 15 + 464 + 30 =
		/// 509.
		/// </summary>
		public void ChartCustomizationForm_Load(object sender, EventArgs e)
		{
			this._orgMinumSize = this.MinimumSize;
			this._fixedWidth = this.groupBy.Location.X + this.groupBy.Size.Width + 30;

			//Disable the AutoPreview so that the portion of
			//loading the user settings doesn't call PreviewChart
			//each time we change a UI control. Instead, we'll
			//call PreviewChart once after we finish. (There are a lot
			//of other functions that call UpdatePreview() and this
			//ends up being multiple calls and (worst case) causes a
			//cycle).
            this._disableAutoPreview = true;

			try
			{
				// The lists must be filled before SetPreviewChartProperties assigns values that
				// have to match their items.
				LoadControls();
				SetPreviewChartProperties();
				EnableControls();
                BuildSortLabel();
                UpdatePreview();
            }
			catch (Exception err)
			{
				throw err;
			}
			finally
			{
				this._disableAutoPreview = false;
			}

			// Runs once _disableAutoPreview is cleared, giving the single preview that the comment
			// above describes.
			this.AutoPreviewChart();
		}

		/// <summary>
		/// When no user is logged in, it shows an error and closes the form instead of filling the
		/// lists.
		/// </summary>
		private void LoadControls()
		{
			if (mesaApiUi != null && mesaApiUi.LoggedIn)
			{
				mesaApiUi.FillObjectTypeList(ref this.cboSelectItemType);
				this.cboDateUnit_Init();
				this.optChartFunctions_Init();
				this.cboChartStyles_Init();
                
                this.chkAutoPreview_Init();
			}
			else
			{
				MesaUtilities.MesaUtils.ShowErrMsg("User not logged in.");
				this.Close();
			}
		}

		/// <summary>
		/// Only the text "false", in any letter case, unchecks the box; any other value, including
		/// an empty one, checks it. Setting Checked writes the value back through the AutoPreview
		/// setter.
		/// </summary>
		private void chkAutoPreview_Init()
		{
			string value = String.Empty;

			//Default is Not Auto Preview
			mesaApiUi.RegistryGetKeyValue("Charts", "AutoPreview", ref value);

			if (value.ToLower() == "false")
				this.chkAutoPreview.Checked = false;
			else
				this.chkAutoPreview.Checked = true;
		}

		/// <summary>
		/// Parses chartXML into the view, then feeds the view's settings through the setters in
		/// dependency order. The order is style, item type (which fills the field lists), category,
		/// series, function, value field, date grouping, sort and query. _loadingPreview blocks
		/// previews until the end.
		/// </summary>
		private void SetPreviewChartProperties()
		{
			this._loadingPreview = true;
			
			this.txtTitle.Text = this.Chart_Title;

            this.torlaroChart.ChartName = this.Chart_Title;
            this.torlaroChart.InitControl(this.chartXML);

			this.AutoPreviewChart();

			//Set the chartstyle
			this.Chart_Style = this.torlaroChart.ChartType;

			MesaChartSettings settings = this.torlaroChart.ChartSettings;

			MesaUtilities.SchemaItem item = null;
			ValueListItem list = null;

			//
			//Do the Item Types dntrols.
			//
			if (settings.ObjectType > 0)
				this.Chart_ItemType = settings.ObjectType;
			
			// A saved category that isn't in the list is looked up in the schema and appended. If
			// the schema doesn't know it, the setting is zeroed so it is dropped.
			if(settings.GroupItemType > 0)
			{
				//find the indexed item type
					list = this.cboSelectItemField.Items.ValueList.FindByDataValue(settings.GroupItemType);
				if(list == null)
				{
					item = MesaSchema.Instance.ItemGet(settings.ObjectType, settings.GroupItemType);
					if(item != null)
						this.cboSelectItemField.Items.Add(item.ItemType, item.Label);
					else
					{
						//Dump the control setting because that control
						//element doesn't exist for this object type.
						settings.GroupItemType= 0;
					}
				}

				if (settings.GroupItemType > 0)
					this.Chart_ItemField = settings.GroupItemType;

				// A series is restored only when a category exists, since it is nested in this
				// block.
				if (settings.SeriesField > 0)
					this.Chart_SeriesField = settings.SeriesField;
			}

            // Set before the value field so that Sum or Average has enabled the value combo first.
            this.Chart_Function = settings.ValueFunction;

            if (settings.ValueField > 0)
            {
                //find the indexed item type
                list = this.cboSelectValueField.Items.ValueList.FindByDataValue(settings.ValueField);
                if (list == null)
                {
                    item = MesaSchema.Instance.ItemGet(settings.ObjectType, settings.ValueField);
                    if (item != null)
                        this.cboSelectValueField.Items.Add(item.ItemType, item.Label);
                    else
                    {
                        //Dump the control setting because that control
                        //element doesn't exist for this object type.
                        settings.ValueField = 0;
                    }
                }

                if (settings.ValueField > 0)
                    this.Chart_ValueField = settings.ValueField;
            }

			if (settings.GroupDateUnit != MesaUtilities.DateUnits.unknown)
				this.Chart_DateUnit = settings.GroupDateUnit;

			if (settings.GroupDateInterval != 0)
				this.Chart_DateInterval = settings.GroupDateInterval;

			this.sortBy = settings.SortBy;
			this.sortType = settings.SortType;

			// If the saved query isn't in the list for this object type, it is fetched by type and
			// id, appended and selected.
			if (settings.QueryId > 0)
			{
				if (!SetQueryId(settings.QueryId))
				{
					//Query Id isn't in the object types query list. Grab it from
					//the database.
					QueryObject query = this.mesaApiUi.DataViewQueryGet(settings.ObjectType, settings.QueryId);
					if(query!=null)
					{
						list = this.cboSelectStoredQuery.Items.Add(query, query.Description);
						this.cboSelectStoredQuery.SelectedItem = list;
					}
				}
			}

			this._loadingPreview = false;
			this.AutoPreviewChart();
		}

		/// <summary>
		/// The data values are ChartType members, so the type check in cboChartStyle_ValueChanged
		/// accepts them.
		/// </summary>
		private void cboChartStyles_Init()
		{
			//Add all Chart Styles
			this.cboChartStyle.Items.Add(ChartType.ColumnChart, "Column Chart");
            this.cboChartStyle.Items.Add(ChartType.ColumnChart3D, "Column Chart 3D");
            this.cboChartStyle.Items.Add(ChartType.CylinderColumnChart3D, "Cylinder Column Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.BarChart, "Bar Chart");
            this.cboChartStyle.Items.Add(ChartType.BarChart3D, "Bar Chart 3D");
            this.cboChartStyle.Items.Add(ChartType.CylinderBarChart3D, "Cylinder Bar Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.StackColumnChart, "Stacked Column Chart");
            this.cboChartStyle.Items.Add(ChartType.Stack3DColumnChart, "Stacked 3D Column Chart");
            this.cboChartStyle.Items.Add(ChartType.CylinderStackColumnChart3D, "Cylinder Stack Column Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.StackBarChart, "Stacked Bar Chart");
            this.cboChartStyle.Items.Add(ChartType.Stack3DBarChart, "Stacked 3D Bar Chart");
            this.cboChartStyle.Items.Add(ChartType.CylinderStackBarChart3D, "Cylinder Stack Bar Chart 3D");

            this.cboChartStyle.Items.Add(ChartType.LineChart, "Line Chart");
            this.cboChartStyle.Items.Add(ChartType.LineChart3D, "Line Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.SplineChart, "Spline Chart");
			this.cboChartStyle.Items.Add(ChartType.SplineChart3D, "Spline Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.AreaChart, "Area Chart");
            this.cboChartStyle.Items.Add(ChartType.AreaChart3D, "Area Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.SplineAreaChart, "Spline Area Chart");
			this.cboChartStyle.Items.Add(ChartType.SplineAreaChart3D, "Spline Area Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.StackLineChart, "Stacked Line Chart");
			this.cboChartStyle.Items.Add(ChartType.StackSplineChart, "Stacked Spline Chart");
			this.cboChartStyle.Items.Add(ChartType.StackAreaChart, "Stacked Area Chart");
            this.cboChartStyle.Items.Add(ChartType.StackSplineAreaChart, "Stacked Spline Area Chart");

			this.cboChartStyle.Items.Add(ChartType.PieChart, "Pie Chart");
            this.cboChartStyle.Items.Add(ChartType.PieChart3D, "Pie Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.DoughnutChart, "Doughnut Chart");
			this.cboChartStyle.Items.Add(ChartType.DoughnutChart3D, "Doughnut Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.FunnelChart, "Funnel Chart");
			this.cboChartStyle.Items.Add(ChartType.FunnelChart3D, "Funnel Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.PyramidChart, "Pyramid Chart");
			this.cboChartStyle.Items.Add(ChartType.PyramidChart3D, "Pyramid Chart 3D");

			this.cboChartStyle.Items.Add(ChartType.ConeChart3D, "Cone Chart 3D");


			//set to the first style
            this.cboChartStyle.Value = ChartType.ColumnChart;
		}

		/// <summary>
		/// Rebuilds the options and keeps the current choice. Sum and Average are offered only when
		/// the value-field list has entries. Example: with Sum selected and an item type that has
		/// no numeric fields, only Count is listed and SetChartFunction falls back to Count.
		/// </summary>
		private void optChartFunctions_Init()
		{
			ChartAggregate current = ChartAggregate.Count;

			if (this.optChartFunction.Value != null)
				current = (ChartAggregate)optChartFunction.Value;

			this.optChartFunction.Items.Clear();
			this.optChartFunction.Items.Add(ChartAggregate.Count, "Count");

			bool hasFieldItems = (this.cboSelectValueField.Items.Count > 0);

			if (hasFieldItems)
				this.optChartFunction.Items.Add(ChartAggregate.FieldSubtotal, "Sum");

			if (hasFieldItems)
				this.optChartFunction.Items.Add(ChartAggregate.FieldAverage, "Average");

			this.SetChartFunction(current);

			this.AutoPreviewChart();
		}

		/// <summary>
		/// Writes the option set only when the value differs, which avoids raising ValueChanged for
		/// no change. A non-Count function becomes Count while the value-field list is empty.
		/// </summary>
		private void SetChartFunction(ChartAggregate chartFunction)
		{
			if (!chartFunction.Equals(this.optChartFunction.Value))
			{
				if (this.cboSelectValueField.Items.Count == 0 && chartFunction != ChartAggregate.Count)
					chartFunction = ChartAggregate.Count;
				
				this.optChartFunction.Value = chartFunction;
			}
		}

		/// <summary>
		/// Lists every DateUnits member except unknown, keyed by its Int32 value and labelled by
		/// its enum name. Month is the default when nothing is selected. EndUpdate sits in finally
		/// so the combo is never left in update mode.
		/// </summary>
		private void cboDateUnit_Init()
		{
			try
			{
				this.cboDateUnit.BeginUpdate();

				this.cboDateUnit.Items.Clear();
                List<MesaUtilities.DateUnits> unitsLYnum = MesaUtilities.MesaUtilsBase.GetEnumList<MesaUtilities.DateUnits>();
				MesaUtilities.DateUnits unitsLY = MesaUtilities.DateUnits.unknown;
                for (int LYcount = 0; LYcount < unitsLYnum.Count; LYcount++)
                {
                    unitsLY = unitsLYnum[LYcount];
                    if (unitsLY != MesaUtilities.DateUnits.unknown)
                    {
                        cboDateUnit.Items.Add((Int32)unitsLY, unitsLY.ToString());
                    }
                }

				if (this.cboDateUnit.Value == null)
					this.Chart_DateUnit = MesaUtilities.DateUnits.Month;
			}
			finally
			{
                this.cboDateUnit.EndUpdate();
			}
		}

		/// <summary>
		/// Copies the form's state into the view's settings. Date grouping is written only when the
		/// date controls are enabled and is otherwise reset to 0 and unknown. The series is -1 for
		/// styles without series. A None function is not written, so the view's existing function
		/// is kept.
		/// </summary>
		private void SetChartProperties()
		{
            this.torlaroChart.ChartName = this.Chart_Title;
            this.torlaroChart.ChartSettings.ObjectType = this.Chart_ItemType;
            this.torlaroChart.ChartSettings.QueryId = this.Chart_StoredQueryID;
            this.torlaroChart.ChartSettings.GroupItemType = this.Chart_ItemField;			

			if (this.cboDateUnit.Enabled)
			{
				this.torlaroChart.ChartSettings.GroupDateInterval = this.Chart_DateInterval;
				this.torlaroChart.ChartSettings.GroupDateUnit = this.Chart_DateUnit;
			}
			else
			{
				this.torlaroChart.ChartSettings.GroupDateInterval = 0;
				this.torlaroChart.ChartSettings.GroupDateUnit = MesaUtilities.DateUnits.unknown;
			}

			if (MesaChartSettings.SupportsSeries(this.Chart_Style))
				this.torlaroChart.ChartSettings.SeriesField = this.Chart_SeriesField;
			else
				this.torlaroChart.ChartSettings.SeriesField = -1;

			if (this.Chart_Function != ChartAggregate.None)
				this.torlaroChart.ChartSettings.ValueFunction = this.Chart_Function;

            this.torlaroChart.ChartSettings.SortBy = this.sortBy;
            this.torlaroChart.ChartSettings.SortType = this.sortType;

            this.torlaroChart.ChartSettings.ValueField = this.Chart_ValueField;

			//Update the Style.
			if (this.torlaroChart.ChartType != this.Chart_Style)
                this.torlaroChart.ChartType = this.Chart_Style;
		}

		/// <summary>
		/// 0 is the fallback passed to ParseInteger, and the setter treats it as "no type".
		/// </summary>
		private void cboSelectItemType_ValueChanged(object sender, EventArgs e)
		{
			this.Chart_ItemType = MesaUtilities.MesaUtilsBase.ParseInteger(this.cboSelectItemType.Value, 0);
		}

		/// <summary>
		/// A null Value from an empty editor is ignored, so the last interval is kept.
		/// </summary>
		private void txtDateInterval_ValueChanged(object sender, EventArgs e)
		{
			if (this.txtDateInterval.Value != null)
				this.Chart_DateInterval = (Int32)this.txtDateInterval.Value;
		}

		/// <summary>
		/// The Chart_Function setter doesn't preview, so this handler does it after the change.
		/// </summary>
		private void optChartFunction_ValueChanged(object sender, EventArgs e)
		{
			if (this.optChartFunction.Value != null)
			{
				this.Chart_Function = (ChartAggregate)this.optChartFunction.Value;
				this.AutoPreviewChart();
			}
		}

		/// <summary>
		/// Items were added with ItemType ints as data values, which the cast relies on.
		/// </summary>
		private void cboItemField_ValueChanged(object sender, EventArgs e)
		{
			if (this.cboSelectItemField.Value != null)
				this.Chart_ItemField = (Int32)this.cboSelectItemField.Value;
		}

		private void cboSeriesField_ValueChanged(object sender, EventArgs e)
		{
			if (this.cboSeriesField.Value != null)
				this.Chart_SeriesField = (Int32)this.cboSeriesField.Value;
		}

		/// <summary>
		/// The date unit has no setter, so this handler re-enables controls and previews directly.
		/// </summary>
		private void cboDateUnit_ValueChanged(object sender, EventArgs e)
		{
			this.EnableControls();
			this.AutoPreviewChart();
		}

		private void cboSelectValueField_ValueChanged(object sender, EventArgs e)
		{
			this.Chart_ValueField = MesaUtilities.MesaUtilsBase.ParseInteger(this.cboSelectValueField.Value, 0);
			this.AutoPreviewChart();
		}

		/// <summary>
		/// Skips any value that isn't a ChartType, such as null.
		/// </summary>
		private void cboChartStyle_ValueChanged(object sender, EventArgs e)
		{
			if (this.cboChartStyle.Value is ChartType)
				this.Chart_Style = (ChartType)this.cboChartStyle.Value;
		}
		
		/// <summary>
		/// Any value that isn't a QueryObject, including null, clears the chart's query.
		/// </summary>
		private void cboSelectStoredQuery_ValueChanged(object sender, EventArgs e)
		{
			this.Chart_QueryObject = this.cboSelectStoredQuery.Value as QueryObject;
		}

		/// <summary>
		/// cmdOK has DialogResult OK, so the form closes after this handler has saved.
		/// </summary>
		private void cmdOK_Click(object sender, EventArgs e)
		{
			this.Save();
		}

		/// <summary>
		/// Pushes the current fields into the view first, so the XML read back includes every edit.
		/// </summary>
		private void Save()
		{
			this.SetChartProperties();
			this.chartXML = this.torlaroChart.ChartXml;
		}

		/// <summary>
		/// The button toggles: while auto preview is on it collapses the form, otherwise it expands
		/// it.
		/// </summary>
		private void cmdPreviewChart_Click(object sender, System.EventArgs e)
		{
			if (this.AutoPreview)
				this.HidePreview();
			else
				this.ShowPreview();
		}

		/// <summary>
		/// Applies the stored auto preview state to the layout; Load calls it once.
		/// </summary>
		private void UpdatePreview()
		{

			if (this.AutoPreview)
				this.ShowPreview();
			else
				this.HidePreview();
		}

		/// <summary>
		/// Turning AutoPreview off also stores that choice. Setting the maximum size equal to the
		/// minimum size locks the form at the collapsed width; for example, with _fixedWidth at 509
		/// the form cannot be widened. The preview button is enabled only for a chart that
		/// ValidChart accepts.
		/// </summary>
		private void HidePreview()
		{
			this.AutoPreview = false;
			this._prevWidth = this.Width;

			//1. The chart size is what size it is, in this case we want to be smaller
			this.Width = this._fixedWidth;
			this.MinimumSize = new Size(this._fixedWidth, this.MinimumSize.Height);
			this.MaximumSize = this.MinimumSize;
			this.cmdPreviewChart.Text = "Show Preview >>";
			
			//Make sure other controls are in the proper begin states.
			this.cmdPreviewChart.Enabled = this.ValidChart();
		}

		/// <summary>
		/// A maximum width of 9999 lifts the lock that HidePreview set. The minimum size and the
		/// saved width are then restored, and the chart is redrawn.
		/// </summary>
		private void ShowPreview()
		{
			this.AutoPreview = true;
			this.MaximumSize = new Size(9999, this.MaximumSize.Height);
			this.MinimumSize = this._orgMinumSize;
			//2. Move last width back and reset the width
			this.Width = this._prevWidth;
			this.cmdPreviewChart.Text = "Hide Preview <<";
			this.cmdPreviewChart.Enabled = true;
			this.AutoPreviewChart();
		}

		/// <summary>
		/// Previews only when auto preview is on and none of the three suppression flags is set.
		/// </summary>
		private void AutoPreviewChart()
		{
			if (this._loadingPreview) return;

			//if the Control preview is disabled, then hide the preview and
			//just go out...
			if (this.AutoPreview && !this._loadingPreview && !_changingItemType && !this._disableAutoPreview)
				this.PreviewChart();

			return;
		}

		/// <summary>
		/// Settings must be pushed into the view before the helper reloads it, or the old settings
		/// would be drawn.
		/// </summary>
		private void PreviewChart()
		{
			this.SetChartProperties();

			this._processor.Presenter.ReloadCharts();
		}

		/// <summary>
		/// The value-field combo is only ever disabled here, never enabled, because Chart_Function
		/// owns turning it on. OK requires a valid chart. The preview button is set here only when
		/// auto preview is off; in auto mode it acts as "Hide" and stays enabled.
		/// </summary>
		private void EnableControls()
		{
			bool validItemType = (this.chart_ItemType > 0);

			this.cboSelectStoredQuery.Enabled = validItemType;
			this.cboSelectItemField.Enabled = validItemType;

			if(this.cboSelectValueField.Enabled)
				this.cboSelectValueField.Enabled = validItemType;

			this.cboSeriesField.Enabled = MesaChartSettings.SupportsSeries(this.chart_Style) && this.chart_ItemType > 0;
			this.labelSeries.Enabled = this.cboSeriesField.Enabled;
		
			if (validItemType)
				validItemType = this.ValidChart();

			//if the chart can't be previewed, (i.e. validItemType) then disable the controls
			if (!(this.AutoPreview))
			{
				this.cmdPreviewChart.Enabled = validItemType;
			}

			this.cmdOK.Enabled = validItemType;

			this.ultraBtnSort.Enabled = this.ChartAllowsSorting();
		}

		/// <summary>
		/// A chart is valid when it has an item type and a category. When the date controls are
		/// enabled it also needs a positive interval and a known unit. The function can't be None,
		/// and Sum or Average need a value field. For example, Sum with value field 0 is invalid.
		/// </summary>
		private bool ValidChart()
		{
			bool valid = false;

			if (this.Chart_ItemType > 0 && this.Chart_ItemField > 0)
			{
				if (this.cboDateUnit.Enabled)
				{
					if ((this.Chart_DateInterval <= 0) || (this.Chart_DateUnit == MesaUtilities.DateUnits.unknown))
						return false;
				}

				if (this.Chart_Function == ChartAggregate.None)
					return false;

                if (this.Chart_Function == ChartAggregate.FieldSubtotal || this.Chart_Function == ChartAggregate.FieldAverage)
				{
					if (this.Chart_ValueField <= 0)
						return false;
				}

				valid = true;
			}

			return valid;
		
		}

		/// <summary>
		/// The value fields are filled last because doing so rebuilds the function options from
		/// that list.
		/// </summary>
		private void FillItemTypes(int objectType)
		{
			this.FillItemFieldsDropdown(objectType);
			this.FillSeriesFieldsDropdown(objectType);
			this.FillValueFieldsDropdown(objectType);
		}

		/// <summary>
		/// Keeps fields that have an ItemType above 25, pass ValidField and are numeric; the
		/// function options are rebuilt from this list.
		/// </summary>
		private void FillValueFieldsDropdown(int objectType)
		{
			this.cboSelectValueField.Text = String.Empty;
			//Fill the field type list
			this.cboSelectValueField.Items.Clear();

			foreach(FindObject.Field field in findobject.Fields)
			{
				if(field.ItemType > 25 
					&& this.ValidField(field)
					&& field.IsNumeric())
					this.cboSelectValueField.Items.Add(field.ItemType, field.Label);
			}

			//set the optinos. If theres no field items, then remove Sum/Average function options
			this.optChartFunctions_Init();
		}

		/// <summary>
		/// Items are keyed by ItemType; selecting the default raises ValueChanged, which stores it
		/// through Chart_ItemField.
		/// </summary>
		private void FillItemFieldsDropdown(int objectType)
		{
			this.cboSelectItemField.Text = String.Empty;
			
			//Fill the field type list
			this.cboSelectItemField.Items.Clear();
			foreach(FindObject.Field field in findobject.Fields)
			{
				if (this.ValidField(field))
					this.cboSelectItemField.Items.Add(field.ItemType, field.FullLabel);
			}

			this.cboSelectItemField.Value = 2; //default to search text
		}

		/// <summary>
		/// The -1 "None" entry lets the Chart_SeriesField lookup succeed when no series is chosen.
		/// </summary>
		private void FillSeriesFieldsDropdown(int objectType)
		{
			this.cboSeriesField.Text = String.Empty;
			
			//Fill the field type list
			this.cboSeriesField.Items.Clear();
			this.cboSeriesField.Items.Add(-1, "None");
			foreach(FindObject.Field field in findobject.Fields)
			{
				if (this.ValidSeriesField(field))
					this.cboSeriesField.Items.Add(field.ItemType, field.FullLabel);
			}

			this.cboSeriesField.Value = -1;
		}

		/// <summary>
		/// Applies the same rules as ValidField and also rejects fields that hold a date with a
		/// time.
		/// </summary>
		private bool ValidSeriesField(Field field)
		{
			if (!this.ValidField(field))
				return false;

			if (field.IsDateWithTime())
				return false;

			return true;
		}

		/// <summary>
		/// A field qualifies when it is not null, its top object type equals its object type, it
		/// has no chain, its ItemType is not 1026, and its TopLevelCtrlType is 0 or 3.
		/// </summary>
		private bool ValidField(Field field)
		{
			if(field != null
				&& field.TopObjectType == field.ObjectType
				&& string.IsNullOrEmpty(field.Chain)
				&& field.ItemType != 1026)
			{
				switch (field.TopLevelCtrlType)
				{
					case 0:
					case 3:
						return true;
				}
			}

			return false;
		}

		private void FillStoredQueryCombo()
		{
			this.mesaApiUi.FillStoredQueryList(this.Chart_ItemType, ref this.cboSelectStoredQuery);
		}

		/// <summary>
		/// The date grouping controls are enabled for category item types 3 and 4, or when the
		/// schema reports the field's type as DateTime.
		/// </summary>
		private void ShowDateControls()
		{
			bool showDateControls = false;
			int itemType = chart_ItemField;

			//Test to see if we need to show Date Controls.
			if (3 == itemType)
				showDateControls = true;

			if (!showDateControls && 4 == itemType)
				showDateControls = true;

			if (!showDateControls && this.mesaApiUi.Schema.ItemCtsTypeGet(chart_ItemType, chart_ItemField) == typeof(DateTime))
				showDateControls = true;

			//Show or Hide the DateControls.
			if (showDateControls)
			{
				this.lblGroupEvery.Enabled = true;
				this.txtDateInterval.Enabled = true;
				this.cboDateUnit.Enabled = true;
			}
			else
			{
				this.lblGroupEvery.Enabled = false;
				this.txtDateInterval.Enabled = false;
				this.cboDateUnit.Enabled = false;
			}
		}

		/// <summary>
		/// Searches the combo by query ID; selecting the match raises ValueChanged, which updates
		/// Chart_QueryObject. A non-positive or unknown id clears the selection and returns false,
		/// which lets the caller fetch the query itself.
		/// </summary>
		private bool SetQueryId(int queryId)
		{
			//-1 = none
			if (queryId > 0)
			{
				for (int idx = 0; idx < this.cboSelectStoredQuery.Items.Count; idx++)
				{
					QueryObject query = this.cboSelectStoredQuery.Items[idx].DataValue as QueryObject;
					if (query != null && query.ID == queryId)
					{
						this.cboSelectStoredQuery.SelectedIndex = idx;
						return true;
					}
				}
			}

			//no result found
			this.cboSelectStoredQuery.Value = null;
			return false;
		}

		/// <summary>
		/// The dialog starts from the current sort choices; they are copied back only on OK, and
		/// the dialog is disposed in every case.
		/// </summary>
		private void ultraBtnSort_Click(object sender, System.EventArgs e)
		{
			ChartSortForm sortForm = new ChartSortForm();
			try
			{
				sortForm.SetInitialValues(this.sortBy, this.sortType);
				if (sortForm.ShowDialog(this) == DialogResult.OK)
				{
					this.sortBy = sortForm.SortBy;
					this.sortType = sortForm.SortType;

					this.BuildSortLabel();

					this.AutoPreviewChart();
				}
			}
			finally
			{
				if (sortForm != null)
					sortForm.Dispose();
			}
		}

		/// <summary>
		/// Routes the checkbox through the AutoPreview setter so the choice is stored.
		/// </summary>
		private void chkAutoPreview_CheckedChanged(object sender, EventArgs e)
		{
			if (this.chkAutoPreview.Checked)
				this.AutoPreview = true;
			else
				this.AutoPreview = false;
		}

		/// <summary>
		/// Example: sorting by Value in Descending order gives "Sort by category value descending".
		/// Styles that can't be sorted get a fixed message.
		/// </summary>
		private void BuildSortLabel()
		{
			string label = string.Empty;
			if (!this.ChartAllowsSorting())
			{
				label = "Chart does not support sorting";
			}
			else
			{
				if (this.sortBy == ChartSortBy.GroupName)
					label = "Sort by group";
				else if (this.sortBy == ChartSortBy.Value)
					label = "Sort by category value";

				if (this.sortType == MesaUtilities.SortDirection.Ascending)
					label = label + " ascending";
				else if (this.sortType == MesaUtilities.SortDirection.Descending)
					label = label + " descending";
			}

			this.ultraLblSort.Text = label;
		}

		/// <summary>
		/// Nine styles cannot be sorted: pie, doughnut, funnel and pyramid (each flat and 3D) and
		/// the 3D cone; every other style can.
		/// </summary>
		private bool ChartAllowsSorting()
		{
			switch (this.chart_Style)
			{
				case ChartType.PieChart:
				case ChartType.PieChart3D:
				case ChartType.DoughnutChart:
				case ChartType.DoughnutChart3D:
				case ChartType.FunnelChart:
				case ChartType.FunnelChart3D:
				case ChartType.PyramidChart:
				case ChartType.PyramidChart3D:
				case ChartType.ConeChart3D:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Pushes the current settings first so the properties dialog edits up-to-date XML; on OK
		/// the view takes the returned XML and is redrawn.
		/// </summary>
		private void ultraBtnAdvanced_Click(object sender, System.EventArgs e)
		{
			this.SetChartProperties();
			ChartPropertiesForm propForm = new ChartPropertiesForm(mesaApiUi, this.torlaroChart.ChartXml);
			if (propForm.ShowDialog(this) == DialogResult.OK)
			{
				this.torlaroChart.ChartXml = propForm.ChartXml;
				this.AutoPreviewChart();
			}
		}
		/// <summary>
		/// Opens the builder on the selected query, or on a new query for the current item type.
		/// Afterwards it adopts the builder's object type if that changed, then refills the query
		/// list and selects the builder's QueryID.
		/// </summary>
		private void ShowQueryBuilder()
		{
			QueryBuilder dlg = null;

			if (this.chart_QueryObject != null)
				dlg = new QueryBuilder(mesaApiUi, this.Chart_QueryObject);
			else
				dlg = new QueryBuilder(mesaApiUi, this.Chart_ItemType);

			dlg.ShowDialog(this);

			if (dlg.ObjectType > 0 && this.Chart_ItemType != dlg.ObjectType)
				this.Chart_ItemType = dlg.ObjectType;

			//fill the query combo and re-set the current selection
			if (this.Chart_ItemType > 0)
			{
				this.FillStoredQueryCombo();
				this.SetQueryId(dlg.QueryID);
			}
		}

		private void btnQueryBuilder_Click(object sender, System.EventArgs e)
		{
			this.ShowQueryBuilder();
		}

		/// <summary>
		/// Disposes the designer's component container, which owns the tooltip manager.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout and event wiring. The designer fixes the minimum and maximum size at 940
		/// by 511 until HidePreview or ShowPreview changes them. The design-time items in
		/// cboSelectItemField and optChartFunction are cleared by FillItemFieldsDropdown and
		/// optChartFunctions_Init.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select the item type that you wish to chart.  Example:  Leads, Cases, Assetts, etc.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo2 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select the interval to chart dates by, such as every 1 day or every 3 months.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo3 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Enter the title that you wish to appear on the chart.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo4 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select the type of chart you wish to use, such as Pie Chart or Line Chart.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo5 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select which field the x-axis will chart.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo6 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select which field the x-axis will chart.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo7 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select the item type that you wish to chart.  Example:  Leads, Cases, Assetts, etc.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem5 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo8 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select whether the y-axis will chart how many items there are or the subtotal of a field that the items share.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo9 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select which field the y-axis will subtotal.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			this.cboSelectItemType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.cboDateUnit = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.cmdPreviewChart = new Infragistics.Win.Misc.UltraButton();
			this.cmdCancel = new Infragistics.Win.Misc.UltraButton();
			this.cmdOK = new Infragistics.Win.Misc.UltraButton();
			this.txtTitle = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.cboChartStyle = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.groupBy = new System.Windows.Forms.GroupBox();
			this.cboSeriesField = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.labelSeries = new Infragistics.Win.Misc.UltraLabel();
			this.cboSelectItemField = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.txtDateInterval = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
			this.lblGroupEvery = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraBtnSort = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel13 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
			this.chkAutoPreview = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraToolTipManager1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
			this.cboSelectStoredQuery = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.optChartFunction = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
			this.cboSelectValueField = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.btnQueryBuilder = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblSelectFieldToSubTotal = new Infragistics.Win.Misc.UltraLabel();
			this.ultraBtnAdvanced = new Infragistics.Win.Misc.UltraButton();
			this.ultraLblSort = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLblLoading = new Infragistics.Win.Misc.UltraLabel();
			this.picLoading = new System.Windows.Forms.PictureBox();
			this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
			this.pnlChart = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.cboSelectItemType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cboDateUnit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtTitle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cboChartStyle)).BeginInit();
			this.groupBy.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cboSeriesField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cboSelectItemField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtDateInterval)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cboSelectStoredQuery)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.optChartFunction)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cboSelectValueField)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLoading)).BeginInit();
			this.SuspendLayout();
			// 
			// cboSelectItemType
			// 
			this.cboSelectItemType.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
			this.cboSelectItemType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			this.cboSelectItemType.Location = new System.Drawing.Point(123, 46);
			this.cboSelectItemType.Name = "cboSelectItemType";
			this.cboSelectItemType.Size = new System.Drawing.Size(326, 21);
			this.cboSelectItemType.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
			this.cboSelectItemType.TabIndex = 3;
			ultraToolTipInfo1.ToolTipText = "Select the item type that you wish to chart.  Example:  Leads, Cases, Assetts, etc.";
			this.ultraToolTipManager1.SetUltraToolTip(this.cboSelectItemType, ultraToolTipInfo1);
			this.cboSelectItemType.ValueChanged += new System.EventHandler(this.cboSelectItemType_ValueChanged);
			// 
			// cboDateUnit
			// 
			this.cboDateUnit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cboDateUnit.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
			this.cboDateUnit.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			this.cboDateUnit.Enabled = false;
			this.cboDateUnit.Location = new System.Drawing.Point(235, 47);
			this.cboDateUnit.Name = "cboDateUnit";
			this.cboDateUnit.Size = new System.Drawing.Size(198, 21);
			this.cboDateUnit.TabIndex = 4;
			ultraToolTipInfo2.ToolTipText = "Select the interval to chart dates by, such as every 1 day or every 3 months.";
			this.ultraToolTipManager1.SetUltraToolTip(this.cboDateUnit, ultraToolTipInfo2);
			this.cboDateUnit.ValueChanged += new System.EventHandler(this.cboDateUnit_ValueChanged);
			// 
			// cmdPreviewChart
			// 
			this.cmdPreviewChart.Location = new System.Drawing.Point(208, 368);
			this.cmdPreviewChart.Name = "cmdPreviewChart";
			this.cmdPreviewChart.Size = new System.Drawing.Size(104, 23);
			this.cmdPreviewChart.TabIndex = 13;
			this.cmdPreviewChart.Text = "Hide Preview <<";
			this.cmdPreviewChart.Click += new System.EventHandler(this.cmdPreviewChart_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(832, 437);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 20;
			this.cmdCancel.Text = "Cancel";
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(751, 437);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 19;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// txtTitle
			// 
			this.txtTitle.Location = new System.Drawing.Point(124, 19);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(325, 21);
			this.txtTitle.TabIndex = 1;
			ultraToolTipInfo3.ToolTipText = "Enter the title that you wish to appear on the chart.";
			this.ultraToolTipManager1.SetUltraToolTip(this.txtTitle, ultraToolTipInfo3);
			// 
			// cboChartStyle
			// 
			this.cboChartStyle.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
			this.cboChartStyle.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			this.cboChartStyle.Location = new System.Drawing.Point(123, 100);
			this.cboChartStyle.Name = "cboChartStyle";
			this.cboChartStyle.Size = new System.Drawing.Size(325, 21);
			this.cboChartStyle.TabIndex = 8;
			ultraToolTipInfo4.ToolTipText = "Select the type of chart you wish to use, such as Pie Chart or Line Chart.";
			this.ultraToolTipManager1.SetUltraToolTip(this.cboChartStyle, ultraToolTipInfo4);
			this.cboChartStyle.ValueChanged += new System.EventHandler(this.cboChartStyle_ValueChanged);
			// 
			// groupBy
			// 
			this.groupBy.Controls.Add(this.cboSeriesField);
			this.groupBy.Controls.Add(this.labelSeries);
			this.groupBy.Controls.Add(this.cboSelectItemField);
			this.groupBy.Controls.Add(this.cboDateUnit);
			this.groupBy.Controls.Add(this.txtDateInterval);
			this.groupBy.Controls.Add(this.lblGroupEvery);
			this.groupBy.Controls.Add(this.ultraLabel3);
			this.groupBy.Location = new System.Drawing.Point(15, 134);
			this.groupBy.Name = "groupBy";
			this.groupBy.Size = new System.Drawing.Size(464, 109);
			this.groupBy.TabIndex = 9;
			this.groupBy.TabStop = false;
			this.groupBy.Text = "Group by";
			// 
			// cboSeriesField
			// 
			this.cboSeriesField.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cboSeriesField.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
			this.cboSeriesField.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			this.cboSeriesField.Location = new System.Drawing.Point(108, 75);
			this.cboSeriesField.Name = "cboSeriesField";
			this.cboSeriesField.Size = new System.Drawing.Size(325, 21);
			this.cboSeriesField.TabIndex = 6;
			ultraToolTipInfo5.ToolTipText = "Select which field the x-axis will chart.";
			this.ultraToolTipManager1.SetUltraToolTip(this.cboSeriesField, ultraToolTipInfo5);
			this.cboSeriesField.ValueChanged += new System.EventHandler(this.cboSeriesField_ValueChanged);
			// 
			// labelSeries
			// 
			appearance1.TextVAlignAsString = "Middle";
			this.labelSeries.Appearance = appearance1;
			this.labelSeries.Location = new System.Drawing.Point(14, 76);
			this.labelSeries.Name = "labelSeries";
			this.labelSeries.Size = new System.Drawing.Size(88, 21);
			this.labelSeries.TabIndex = 5;
			this.labelSeries.Text = "Series:";
			// 
			// cboSelectItemField
			// 
			this.cboSelectItemField.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cboSelectItemField.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
			this.cboSelectItemField.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			valueListItem1.DataValue = "Avg";
			valueListItem1.DisplayText = "Average";
			valueListItem2.DataValue = "Class";
			valueListItem2.DisplayText = "Class";
			this.cboSelectItemField.Items.AddRange(new Infragistics.Win.ValueListItem[] {
			valueListItem1,
			valueListItem2});
			this.cboSelectItemField.Location = new System.Drawing.Point(109, 19);
			this.cboSelectItemField.Name = "cboSelectItemField";
			this.cboSelectItemField.Size = new System.Drawing.Size(324, 21);
			this.cboSelectItemField.TabIndex = 1;
			ultraToolTipInfo6.ToolTipText = "Select which field the x-axis will chart.";
			this.ultraToolTipManager1.SetUltraToolTip(this.cboSelectItemField, ultraToolTipInfo6);
			this.cboSelectItemField.ValueChanged += new System.EventHandler(this.cboItemField_ValueChanged);
			// 
			// txtDateInterval
			// 
			this.txtDateInterval.AlwaysInEditMode = true;
			this.txtDateInterval.Enabled = false;
			this.txtDateInterval.Location = new System.Drawing.Point(162, 47);
			this.txtDateInterval.MinValue = 1;
			this.txtDateInterval.Name = "txtDateInterval";
			this.txtDateInterval.PromptChar = ' ';
			this.txtDateInterval.Size = new System.Drawing.Size(67, 21);
			this.txtDateInterval.TabIndex = 3;
			this.txtDateInterval.Value = 1;
			this.txtDateInterval.ValueChanged += new System.EventHandler(this.txtDateInterval_ValueChanged);
			// 
			// lblGroupEvery
			// 
			appearance2.AlphaLevel = 60;
			appearance2.BackColor = System.Drawing.SystemColors.Control;
			appearance2.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
			appearance2.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance2.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
			appearance2.TextHAlignAsString = "Left";
			appearance2.TextVAlignAsString = "Middle";
			this.lblGroupEvery.Appearance = appearance2;
			this.lblGroupEvery.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
			this.lblGroupEvery.Enabled = false;
			this.lblGroupEvery.Location = new System.Drawing.Point(109, 46);
			this.lblGroupEvery.Name = "lblGroupEvery";
			this.lblGroupEvery.Size = new System.Drawing.Size(83, 21);
			this.lblGroupEvery.TabIndex = 2;
			this.lblGroupEvery.Text = "Every:";
			// 
			// ultraLabel3
			// 
			appearance3.TextVAlignAsString = "Middle";
			this.ultraLabel3.Appearance = appearance3;
			this.ultraLabel3.Location = new System.Drawing.Point(15, 20);
			this.ultraLabel3.Name = "ultraLabel3";
			this.ultraLabel3.Size = new System.Drawing.Size(88, 21);
			this.ultraLabel3.TabIndex = 0;
			this.ultraLabel3.Text = "Category:";
			// 
			// ultraBtnSort
			// 
			this.ultraBtnSort.Location = new System.Drawing.Point(16, 368);
			this.ultraBtnSort.Name = "ultraBtnSort";
			this.ultraBtnSort.Size = new System.Drawing.Size(90, 23);
			this.ultraBtnSort.TabIndex = 11;
			this.ultraBtnSort.Text = "Sort Options...";
			this.ultraBtnSort.Click += new System.EventHandler(this.ultraBtnSort_Click);
			// 
			// ultraLabel13
			// 
			appearance4.AlphaLevel = 60;
			appearance4.BackColor = System.Drawing.SystemColors.Control;
			appearance4.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
			appearance4.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance4.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
			appearance4.TextHAlignAsString = "Left";
			appearance4.TextVAlignAsString = "Middle";
			this.ultraLabel13.Appearance = appearance4;
			this.ultraLabel13.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
			this.ultraLabel13.Location = new System.Drawing.Point(15, 46);
			this.ultraLabel13.Name = "ultraLabel13";
			this.ultraLabel13.Size = new System.Drawing.Size(88, 21);
			this.ultraLabel13.TabIndex = 2;
			this.ultraLabel13.Text = "Item type:";
			// 
			// ultraLabel1
			// 
			appearance5.AlphaLevel = 60;
			appearance5.BackColor = System.Drawing.SystemColors.Control;
			appearance5.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
			appearance5.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance5.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
			appearance5.TextHAlignAsString = "Left";
			appearance5.TextVAlignAsString = "Middle";
			this.ultraLabel1.Appearance = appearance5;
			this.ultraLabel1.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
			this.ultraLabel1.Location = new System.Drawing.Point(15, 100);
			this.ultraLabel1.Name = "ultraLabel1";
			this.ultraLabel1.Size = new System.Drawing.Size(88, 21);
			this.ultraLabel1.TabIndex = 7;
			this.ultraLabel1.Text = "Chart type:";
			// 
			// chkAutoPreview
			// 
			this.chkAutoPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.chkAutoPreview.Checked = true;
			this.chkAutoPreview.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAutoPreview.Location = new System.Drawing.Point(813, 396);
			this.chkAutoPreview.Name = "chkAutoPreview";
			this.chkAutoPreview.Size = new System.Drawing.Size(88, 20);
			this.chkAutoPreview.TabIndex = 18;
			this.chkAutoPreview.Text = "Auto update";
			this.chkAutoPreview.Visible = false;
			this.chkAutoPreview.CheckedChanged += new System.EventHandler(this.chkAutoPreview_CheckedChanged);
			// 
			// ultraLabel2
			// 
			appearance6.AlphaLevel = 60;
			appearance6.BackColor = System.Drawing.SystemColors.Control;
			appearance6.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
			appearance6.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance6.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
			appearance6.TextHAlignAsString = "Left";
			appearance6.TextVAlignAsString = "Middle";
			this.ultraLabel2.Appearance = appearance6;
			this.ultraLabel2.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
			this.ultraLabel2.Location = new System.Drawing.Point(15, 19);
			this.ultraLabel2.Name = "ultraLabel2";
			this.ultraLabel2.Size = new System.Drawing.Size(40, 21);
			this.ultraLabel2.TabIndex = 0;
			this.ultraLabel2.Text = "Title:";
			// 
			// ultraToolTipManager1
			// 
			this.ultraToolTipManager1.ContainingControl = this;
			// 
			// cboSelectStoredQuery
			// 
			this.cboSelectStoredQuery.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
			this.cboSelectStoredQuery.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			this.cboSelectStoredQuery.Location = new System.Drawing.Point(123, 73);
			this.cboSelectStoredQuery.Name = "cboSelectStoredQuery";
			this.cboSelectStoredQuery.Size = new System.Drawing.Size(326, 21);
			this.cboSelectStoredQuery.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
			this.cboSelectStoredQuery.TabIndex = 5;
			ultraToolTipInfo7.ToolTipText = "Select the item type that you wish to chart.  Example:  Leads, Cases, Assetts, etc.";
			this.ultraToolTipManager1.SetUltraToolTip(this.cboSelectStoredQuery, ultraToolTipInfo7);
			this.cboSelectStoredQuery.ValueChanged += new System.EventHandler(this.cboSelectStoredQuery_ValueChanged);
			// 
			// optChartFunction
			// 
			this.optChartFunction.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			valueListItem3.DataValue = "Average";
			valueListItem3.DisplayText = "Average";
			valueListItem4.DataValue = "Count";
			valueListItem5.DataValue = "Field Subtotals";
			valueListItem5.DisplayText = "Sum";
			this.optChartFunction.Items.AddRange(new Infragistics.Win.ValueListItem[] {
			valueListItem3,
			valueListItem4,
			valueListItem5});
			this.optChartFunction.ItemSpacingVertical = 3;
			this.optChartFunction.Location = new System.Drawing.Point(35, 45);
			this.optChartFunction.Name = "optChartFunction";
			this.optChartFunction.Size = new System.Drawing.Size(127, 56);
			this.optChartFunction.TabIndex = 1;
			ultraToolTipInfo8.ToolTipText = "Select whether the y-axis will chart how many items there are or the subtotal of a field that the items share.";
			this.ultraToolTipManager1.SetUltraToolTip(this.optChartFunction, ultraToolTipInfo8);
			this.optChartFunction.ValueChanged += new System.EventHandler(this.optChartFunction_ValueChanged);
			// 
			// cboSelectValueField
			// 
			this.cboSelectValueField.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cboSelectValueField.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
			this.cboSelectValueField.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			this.cboSelectValueField.Location = new System.Drawing.Point(197, 52);
			this.cboSelectValueField.Name = "cboSelectValueField";
			this.cboSelectValueField.Size = new System.Drawing.Size(236, 21);
			this.cboSelectValueField.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
			this.cboSelectValueField.TabIndex = 3;
			ultraToolTipInfo9.ToolTipText = "Select which field the y-axis will subtotal.";
			this.ultraToolTipManager1.SetUltraToolTip(this.cboSelectValueField, ultraToolTipInfo9);
			this.cboSelectValueField.ValueChanged += new System.EventHandler(this.cboSelectValueField_ValueChanged);
			// 
			// btnQueryBuilder
			// 
			this.btnQueryBuilder.Location = new System.Drawing.Point(455, 72);
			this.btnQueryBuilder.Name = "btnQueryBuilder";
			this.btnQueryBuilder.Size = new System.Drawing.Size(24, 24);
			this.btnQueryBuilder.TabIndex = 6;
			this.btnQueryBuilder.Text = "...";
			this.btnQueryBuilder.Click += new System.EventHandler(this.btnQueryBuilder_Click);
			// 
			// ultraLabel5
			// 
			appearance7.AlphaLevel = 60;
			appearance7.BackColor = System.Drawing.SystemColors.Control;
			appearance7.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
			appearance7.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance7.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
			appearance7.TextHAlignAsString = "Left";
			appearance7.TextVAlignAsString = "Middle";
			this.ultraLabel5.Appearance = appearance7;
			this.ultraLabel5.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
			this.ultraLabel5.Location = new System.Drawing.Point(15, 73);
			this.ultraLabel5.Name = "ultraLabel5";
			this.ultraLabel5.Size = new System.Drawing.Size(88, 21);
			this.ultraLabel5.TabIndex = 4;
			this.ultraLabel5.Text = "Stored query:";
			// 
			// ultraLabel4
			// 
			appearance8.TextVAlignAsString = "Middle";
			this.ultraLabel4.Appearance = appearance8;
			this.ultraLabel4.Location = new System.Drawing.Point(15, 20);
			this.ultraLabel4.Name = "ultraLabel4";
			this.ultraLabel4.Size = new System.Drawing.Size(88, 15);
			this.ultraLabel4.TabIndex = 0;
			this.ultraLabel4.Text = "Aggregate:";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblSelectFieldToSubTotal);
			this.groupBox1.Controls.Add(this.cboSelectValueField);
			this.groupBox1.Controls.Add(this.ultraLabel4);
			this.groupBox1.Controls.Add(this.optChartFunction);
			this.groupBox1.Location = new System.Drawing.Point(15, 252);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(464, 107);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Values";
			// 
			// lblSelectFieldToSubTotal
			// 
			this.lblSelectFieldToSubTotal.AutoSize = true;
			this.lblSelectFieldToSubTotal.Location = new System.Drawing.Point(197, 32);
			this.lblSelectFieldToSubTotal.Name = "lblSelectFieldToSubTotal";
			this.lblSelectFieldToSubTotal.Size = new System.Drawing.Size(32, 14);
			this.lblSelectFieldToSubTotal.TabIndex = 2;
			this.lblSelectFieldToSubTotal.Text = "Field:";
			// 
			// ultraBtnAdvanced
			// 
			this.ultraBtnAdvanced.Location = new System.Drawing.Point(112, 368);
			this.ultraBtnAdvanced.Name = "ultraBtnAdvanced";
			this.ultraBtnAdvanced.Size = new System.Drawing.Size(90, 23);
			this.ultraBtnAdvanced.TabIndex = 12;
			this.ultraBtnAdvanced.Text = "Advanced...";
			this.ultraBtnAdvanced.Click += new System.EventHandler(this.ultraBtnAdvanced_Click);
			// 
			// ultraLblSort
			// 
			appearance9.TextVAlignAsString = "Middle";
			this.ultraLblSort.Appearance = appearance9;
			this.ultraLblSort.Location = new System.Drawing.Point(16, 395);
			this.ultraLblSort.Name = "ultraLblSort";
			this.ultraLblSort.Size = new System.Drawing.Size(146, 23);
			this.ultraLblSort.TabIndex = 14;
			this.ultraLblSort.Visible = false;
			// 
			// ultraLblLoading
			// 
			this.ultraLblLoading.Anchor = System.Windows.Forms.AnchorStyles.None;
			appearance10.ForeColor = System.Drawing.Color.Silver;
			appearance10.TextVAlignAsString = "Middle";
			this.ultraLblLoading.Appearance = appearance10;
			this.ultraLblLoading.AutoSize = true;
			this.ultraLblLoading.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ultraLblLoading.Location = new System.Drawing.Point(690, 164);
			this.ultraLblLoading.Name = "ultraLblLoading";
			this.ultraLblLoading.Size = new System.Drawing.Size(75, 17);
			this.ultraLblLoading.TabIndex = 16;
			this.ultraLblLoading.Text = "   Loading...";
			this.ultraLblLoading.Visible = false;
			// 
			// picLoading
			// 
			this.picLoading.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.picLoading.Image = MesaUI.Properties.Resources.flower;
			this.picLoading.Location = new System.Drawing.Point(673, 165);
			this.picLoading.Name = "picLoading";
			this.picLoading.Size = new System.Drawing.Size(16, 16);
			this.picLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLoading.TabIndex = 28;
			this.picLoading.TabStop = false;
			this.picLoading.Visible = false;
			// 
			// ultraLabel7
			// 
			appearance11.AlphaLevel = 60;
			appearance11.BackColor = System.Drawing.SystemColors.Control;
			appearance11.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
			appearance11.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
			appearance11.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
			appearance11.TextHAlignAsString = "Left";
			appearance11.TextVAlignAsString = "Middle";
			this.ultraLabel7.Appearance = appearance11;
			this.ultraLabel7.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
			this.ultraLabel7.Location = new System.Drawing.Point(514, 23);
			this.ultraLabel7.Name = "ultraLabel7";
			this.ultraLabel7.Size = new System.Drawing.Size(62, 21);
			this.ultraLabel7.TabIndex = 15;
			this.ultraLabel7.Text = "Preview:";
			// 
			// ultraLabel8
			// 
			this.ultraLabel8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			appearance12.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			appearance12.BorderColor2 = System.Drawing.SystemColors.ActiveBorder;
			this.ultraLabel8.Appearance = appearance12;
			this.ultraLabel8.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.ultraLabel8.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.ultraLabel8.Location = new System.Drawing.Point(21, 422);
			this.ultraLabel8.Name = "ultraLabel8";
			this.ultraLabel8.Size = new System.Drawing.Size(880, 1);
			this.ultraLabel8.TabIndex = 17;
			// 
			// pnlChart
			// 
			this.pnlChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlChart.Location = new System.Drawing.Point(514, 43);
			this.pnlChart.Name = "pnlChart";
			this.pnlChart.Size = new System.Drawing.Size(393, 348);
			this.pnlChart.TabIndex = 24;
			// 
			// ChartCustomizationForm
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(924, 473);
			this.Controls.Add(this.pnlChart);
			this.Controls.Add(this.ultraLabel8);
			this.Controls.Add(this.ultraLabel1);
			this.Controls.Add(this.btnQueryBuilder);
			this.Controls.Add(this.cboChartStyle);
			this.Controls.Add(this.ultraLabel7);
			this.Controls.Add(this.cboSelectStoredQuery);
			this.Controls.Add(this.ultraLabel5);
			this.Controls.Add(this.chkAutoPreview);
			this.Controls.Add(this.ultraLabel13);
			this.Controls.Add(this.cmdPreviewChart);
			this.Controls.Add(this.cboSelectItemType);
			this.Controls.Add(this.ultraBtnAdvanced);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.ultraLblLoading);
			this.Controls.Add(this.ultraBtnSort);
			this.Controls.Add(this.picLoading);
			this.Controls.Add(this.ultraLblSort);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.txtTitle);
			this.Controls.Add(this.groupBy);
			this.Controls.Add(this.ultraLabel2);
			this.Controls.Add(this.cmdCancel);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(940, 511);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(940, 511);
			this.Name = "ChartCustomizationForm";
			this.Padding = new System.Windows.Forms.Padding(10);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Chart Settings";
			this.Load += new System.EventHandler(this.ChartCustomizationForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.cboSelectItemType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cboDateUnit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtTitle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cboChartStyle)).EndInit();
			this.groupBy.ResumeLayout(false);
			this.groupBy.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cboSeriesField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cboSelectItemField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtDateInterval)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cboSelectStoredQuery)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.optChartFunction)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cboSelectValueField)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLoading)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
