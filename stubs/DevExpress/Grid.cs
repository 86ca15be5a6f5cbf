// Stand-in for DevExpress.XtraGrid (no registry serves DevExpress): a grid over DataGridView whose
// view exports its visible rows to .xlsx through MiniExcel.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using MiniExcelLibs;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private GridView _mainView;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            ReadOnly = true;
        }

        public GridView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                _mainView.GridControl = this;
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView
    {
        public GridControl GridControl { get; internal set; }

        /// <summary>Adds a visible column showing the data field under the caption.</summary>
        public void AddVisibleColumn(string fieldName, string caption)
        {
            GridControl.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = fieldName, HeaderText = caption, Name = fieldName });
        }

        public void BestFitColumns()
        {
            GridControl.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>Writes one sheet: the visible columns' captions, then each row's displayed texts.</summary>
        public void ExportToXlsx(string path)
        {
            List<DataGridViewColumn> columns = GridControl.Columns.Cast<DataGridViewColumn>()
                .Where(column => column.Visible).OrderBy(column => column.DisplayIndex).ToList();
            var rows = GridControl.Rows.Cast<DataGridViewRow>().Select(row =>
                columns.ToDictionary(column => column.HeaderText, column => (object)(row.Cells[column.Index].FormattedValue?.ToString() ?? ""))).ToList();
            MiniExcel.SaveAs(path, rows, overwriteFile: true);
        }
    }
}
