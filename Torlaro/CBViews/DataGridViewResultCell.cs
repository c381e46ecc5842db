/*
 * DataGridView column type whose cells show a Succeed or Failed resource image instead of the raw
 * value. A bool or int value is read through ParseBoolean to choose the image; any other value,
 * including null, shows Failed. The column refuses any cell template that is not a
 * DataGridViewResultCell.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CBViews.Properties;
using MesaUtilities;

namespace CBViews
    {
    public class DataGridViewResultCell : DataGridViewImageCell
        {
        #region constructors

        public DataGridViewResultCell()
            {
            // Normal layout draws the image at its own size rather than stretching it to fill the
            // cell.
            ImageLayout = DataGridViewImageCellLayout.Normal;
            }
        #endregion

        protected override object GetFormattedValue(object value, int rowIndex,
            ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
            {
            var column = OwningColumn;
            // Alignment is forced to top center each time a value is formatted, overriding the
            // column's style.
            cellStyle.Alignment = DataGridViewContentAlignment.TopCenter;

            if (value is bool || value is int)
                {
                if (MesaUtilsBase.ParseBoolean(value))
                    return Properties.Resources.Succeed;
                else
                    return Properties.Resources.Failed;
                }

            return Properties.Resources.Failed;
            }
        }

    public class DataGridViewResultColumn : DataGridViewColumn
        {
        public DataGridViewResultColumn() : base(new DataGridViewResultCell())
            { }

        public override object Clone()
            {
            // Returns the base clone cast to this column type.
            return base.Clone() as DataGridViewResultColumn;
            }

        public override DataGridViewCell CellTemplate
            {
            get
                { return base.CellTemplate; }
            set
                {
                // Ensure that the cell used for the template is a ImageCell.
                if (value == null ||
                    !(value is DataGridViewResultCell))
                    {
                    throw new ArgumentException("Invalid cell type, StatusColumns can only contain StatusCells");
                    }
                else
                    {
                    base.CellTemplate = value;
                    }
                }
            }

        }
    }
