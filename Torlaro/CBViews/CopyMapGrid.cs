/*
 * VirtualTree that paints target-column cells with a custom widget, so each target cell shows its
 * field's icon ahead of the field's text; every other column uses the base widget.
 */
using System.Drawing;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using CBPresenter;
using Mesa;
using MesaUtilities;

namespace CBViews
    {
    public class CopyMapGrid : VirtualTree
        {
        #region overrides


        protected override CellWidget CreateCellWidget(RowWidget rowWidget, Column column)
            {
            switch (column.Name)
                {
                // Matches the Name given to columnTarget in CopyMap's InitializeComponent;
                // renaming that column would drop the custom painting.
                case "columnTarget":
                    return new CopyMapCellWidget(rowWidget, column);
                default:
                    return base.CreateCellWidget(rowWidget, column);
                }
            }

        #endregion
        }

    internal class CopyMapCellWidget : CellWidget
        {
        public CopyMapCellWidget(RowWidget rowWidget, Column column)
            : base(rowWidget, column)
            {
            }

        #region overrides

        protected override void PaintForeground(Graphics graphics, Style style, bool printing)
            {
            var rect = Bounds;
            // Cells whose value is not a CBFieldInfo paint no foreground at all.
            if(CellData.Value is CBFieldInfo fieldInfo)
                {

                Icon icon = null;
                if (fieldInfo != null)
                    {
                    // The CBFieldInfo.Empty placeholder is drawn as text only, with no icon.
                    if (fieldInfo != CBFieldInfo.Empty)
                        {
                        icon = CopyMap._fieldIcons.GetIcon(fieldInfo);
                        }
                    }

                if (icon != null)
                    {
                    // The icon is centered horizontally in a square as wide as the row height, and
                    // the text rectangle then starts one icon width later. For a cell at X 100
                    // with height 20 and a 16-pixel icon, the icon is drawn at X 102 and the text
                    // from X 116.
                    DrawingUtilities.DrawIcon(graphics, icon, rect.X + (rect.Height - icon.Width) / 2, rect.Y,
                        printing);
                    rect.X += icon.Width;
                    rect.Width -= icon.Width;
                    }

                PaintText(graphics, rect, style, fieldInfo.ToString(), printing);
                }
            }

        #endregion
        }
    }
