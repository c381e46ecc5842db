/*
 * Nested helper types for the report designer form: a table holding one state record per command,
 * the command enum that keys it, a struct of designer and report conditions, and small enums for
 * field kinds and text alignment. Actions builds its slots from the ActionTypeEnum members, so
 * that enum alone decides how many records exist and which one each command reads.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows.Forms;
using C1.Win.C1Report;
using C1.Win.C1ReportDesigner;
using C1.Win.C1Ribbon;

namespace GaldaBex {
	public partial class ReportDesignerForm : C1RibbonForm, System.ComponentModel.ISite, IServiceProvider {
			// internal types:

		private class Action {
			/// <summary>
			/// Fields keep their defaults (false, null, Color.Empty, 0) until assigned.
			/// </summary>
			public bool      Enabled;
			public bool      Pressed;
			public string    Text;
			public Color     Color;
			public int       Value;

      public Action() {}
    }
		private class Actions {
			private Action[] _items;

			public Actions() {
        // Enum.GetValues counts the declared members, so adding a command to ActionTypeEnum grows
        // the table with no other change.
        this._items = new Action[Enum.GetValues(typeof(ActionTypeEnum)).Length];
				// Each slot gets its own instance, so commands never share a record and no entry
				// is left null.
				for (int i = 0; i < this._items.Length; i++) {
					this._items[i] = new Action();
				}
			}
			/// <summary>
			/// The cast works because ActionTypeEnum members have no explicit values and run 0, 1,
			/// 2 in order, so Open maps to slot 1. An explicit value beyond the member count would
			/// throw IndexOutOfRangeException here.
			/// </summary>
			public Action this[ActionTypeEnum index] { get {return this._items[(int)index];} }
		}

		/// <summary>
		/// Declaration order fixes each command's slot index in Actions.
		/// </summary>
		private enum ActionTypeEnum {
			New, Open, Close, Save, SaveAs, Import, Export,
			AlignCenter, AlignMiddle, AlignLeft, AlignRight, AlignTop, AlignBottom,
			GroupSort,
			Database, ReportInfo,
			Cut, Copy, Paste, Delete, Undo, Redo, SelectAll,
			ShowSubreport, LinkSubreport, EditSubreport,
			ExportHtml, ExportPdf, ExportRtf, ExportText, ExportXls, ExportMore,
			FontName,  FontSize, FontSizeDown, FontSizeUp,
			FontBold, FontItalic, FontUnderline,
			TextAlignLeft, TextAlignCenter, TextAlignRight, TextAlignJustify,
			TextColor, FillColor,
			Styles, ApplyStyleToSelection, FormatAsTableRow,
			SnapToGrid, ShowGrid, GridProperties,
			PreviousView, NextView,
			FirstPage, PreviousPage, NextPage, LastPage, EditPageNo, LblPageCount,
			PageSize, PageSetup, PagePortrait, PageLandscape,
			BringToFront, SendToBack,
			EqualHorizontalSpacing,   EqualVerticalSpacing,
			IncreaseHorizontalSpacing, IncreaseVerticalSpacing,
			DecreaseHorizontalSpacing, DecreaseVerticalSpacing,
			PreviewPrint,
			ViewSinglePage, ViewContinuous, ViewPagesFacing, ViewPagesFacingContinuous, LblZoom, ZoomValue,
			HandTool, TextSelectTool, PreviewFind,
			PropertiesAlphabetical, PropertiesCategorized, PropertiesFilter,
			NewReport, PasteReport, CutReport, CopyReport, DeleteReport, MoveReportDown, MoveReportUp,
			AlignToGrid, SizeToGrid,
			HeightToShortest, HeightToTallest, WidthToNarrowest, WidthToWidest,
			ShowPropertyGrid, ShowFieldList,
			Zoom, ZoomOnePage, ZoomTwoPages, ZoomMorePages, ZoomFourPages, ZoomEightPages, ZoomTwelvePages, ZoomFitToWindow,
			Zoom10, Zoom25, Zoom50, Zoom75, Zoom100, Zoom150, Zoom200, Zoom500, Zoom1000,
			Preview,
    }
		private enum FieldType {
			Field, Label, Line, Rectangle, 
		}
    /// <summary>
    /// A value type, so each assignment copies all of these fields.
    /// </summary>
    private struct State
    {
      public bool HasReports ;
      public bool HasCurrReport;
      public bool DesignMode ;
      public bool PreviewRendering;
      public bool ReportListfocused;
      public bool DesignerFocused ;
      public bool DesignerCanCut ;
      public bool DesignerCanPaste ;
      public bool DesignerCanUndo ;
      public bool DesignerCanRedo ;
      public int SelectedFieldCount ;
    }
		private enum TextHorzAlign {
			Left, Center, Right, Justify
		}
		private enum TextVertAlign {
			Top, Middle, Bottom
		}
	}
}
