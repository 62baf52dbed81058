using System;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Galrivia.EasyTables.Template;

namespace Galrivia.EasyTables.Example
{
    /// <summary>
    /// Shows T_MAIN of a table file in a grid, with Find, HTML and text export, and Copy.
    /// </summary>
    public class FormTable : FormTemplate_0_1
    {
        private DataGridView gridMain = new DataGridView();
        private DataTable columns;

        public FormTable(DataSet theData)
        {
            Text = EasyTablesHelper.csApplicationName;
            ClientSize = new Size(640, 400);

            gridMain.Name = "gridMain";
            gridMain.Location = new Point(3, 3);
            gridMain.Size = new Size(ClientSize.Width - 6, panelBottom.Top - 6);
            gridMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(gridMain);
            columns = theData.Tables["T_COLUMN"];
            // The grid makes its columns when it binds, which may happen more than once.
            gridMain.DataBindingComplete += delegate { setColumns(); };
            gridMain.DataSource = new BindingSource(theData, "T_MAIN");

            addButton("Find", 0, delegate { FormFind.startFind("Find", -1, 0, onFind, null); });
            addButton("Export HTML", 1, delegate { DataGridViewConverter.Run(GridConverterType.ctHTML, gridMain, null, null); });
            addButton("Export text", 2, delegate { DataGridViewConverter.Run(GridConverterType.ctText, gridMain, null, null); });
            addButton("Copy", 3, delegate { Util.Util.copyToClipboard(gridMain); });
        }

        /// <summary>
        /// Header texts come from T_COLUMN's NAME.
        /// </summary>
        private void setColumns()
        {
            foreach (DataRow r in columns.Rows)
            {
                DataGridViewColumn c = gridMain.Columns[(string)r["ID"]];
                if (c != null)
                {
                    c.HeaderText = Util.Util.getStringFromRow(r, EasyTablesHelper.csFieldName_NAME, c.HeaderText);
                }
            }
            foreach (DataGridViewColumn c in gridMain.Columns)
            {
                // Under Mono a column's InheritedStyle does not take the grid's style, and the
                // HTML export reads its font and colours.
                c.DefaultCellStyle.ApplyStyle(gridMain.DefaultCellStyle);
            }
        }

        private void addButton(string theText, int theIndex, EventHandler theClick)
        {
            Button b = new Button();
            b.Text = theText;
            b.Size = new Size(90, 23);
            b.Location = new Point(3 + theIndex * 95, 3);
            b.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            b.Click += theClick;
            panelBottom.Controls.Add(b);
        }

        /// <summary>
        /// Looks for the text in the visible cells, cell by cell along the rows, from the position
        /// that FormFind hands over: 0 starts at the first cell (the last one when searching up),
        /// any other value is the number of the cell to look at first, counted from 1.
        /// </summary>
        private void onFind(object theSender, string theTextToFind, int theColumnIndex, int thePosition, bool theMatchCase, bool theMatchWholeWord, bool theSearchUp)
        {
            string pattern = Regex.Escape(theTextToFind);
            if (theMatchWholeWord)
            {
                pattern = @"\b" + pattern + @"\b";
            }
            Regex regex = new Regex(pattern, theMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);

            int columnCount = gridMain.ColumnCount;
            int cells = (gridMain.AllowUserToAddRows ? gridMain.RowCount - 1 : gridMain.RowCount) * columnCount;
            int step = theSearchUp ? -1 : 1;
            int i = thePosition > 0 ? thePosition - 1 : (theSearchUp ? cells - 1 : 0);
            for (; i >= 0 && i < cells; i += step)
            {
                DataGridViewCell cell = gridMain.Rows[i / columnCount].Cells[i % columnCount];
                if ((theColumnIndex < 0 || theColumnIndex == cell.ColumnIndex) && cell.Visible &&
                    regex.IsMatch(Convert.ToString(cell.FormattedValue)))
                {
                    gridMain.CurrentCell = cell;
                    FormFind.nextFind(i + step + 1);
                    return;
                }
            }
            FormFind.nextFind(0);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            FormFind.stopFind();
            base.OnFormClosed(e);
        }
    }
}
