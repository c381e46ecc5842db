/*
 * Displays history rows in a virtual grid whose reloading is handed to a presenter built in the
 * constructor, and gives every cell alternating light brown and white backgrounds before the base
 * grid fills in its data.
 */
using Infralution.Controls.VirtualTree;
using System.Drawing;
using Infralution.Controls;
using System.Windows.Forms;


namespace MesaUI
{
	public class HistoryGrid : VirtualGrid
    {
        private readonly Color _COLOR_LIGHTBROWN = Color.FromArgb(243, 236, 199);
        private readonly Color _COLOR_LIGHTBLUE = Color.FromArgb(216, 228, 248);

        public HistoryGrid(Control parentControl)
            : base(parentControl)
        {
            _gridID = "History";

            _presenter = new AuditLogPresenter(this);
        }

        public void Reload()
        {
            // Reload only forwards to the presenter created in the constructor.
            _presenter.Reload();
        }

        protected override void OnGetCellData(Row row, Column column, CellData cellData)
        {
            // Styles are set ahead of the base call, so the base handler receives the cell data
            // with these backgrounds already in place.
            SetCellBackColor(cellData, _COLOR_LIGHTBROWN, Color.White);

            base.OnGetCellData(row, column, cellData);
        }

        private void SetCellBackColor(CellData cellData, Color color1, Color color2)
        {
            // New Style objects, built from the cell's current odd and even styles, are changed
            // and assigned back rather than editing the existing style instances.
            Style odd = new Style(cellData.OddStyle);
            Style even = new Style(cellData.EvenStyle);
            odd.BackColor = color1;
            even.BackColor = color2;

            cellData.OddStyle = odd;
            cellData.EvenStyle = even;
        }
    }
}
