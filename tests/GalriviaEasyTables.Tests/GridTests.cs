/*
 * Tests grid helpers on real DataGridViews in shown forms. They cover HTML and text export through
 * DataGridViewConverter with a timer answering the save dialog, Excel address conversion,
 * clipboard copy of selected cells, and drag and drop onto cells. On a grid bound to a DataTable
 * they cover current and selected rows, moving to an ID, row values and change detection. xUnit
 * makes a new instance for each test, so every test gets its own form and grid, closed in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Galrivia.EasyTables.Util;
using Galrivia.EasyTables.Util.Excel;
using Xunit;

namespace Galrivia.EasyTables.Tests
{
    // A grid in a shown window, used the way a caller uses it.
    public class GridTests : IDisposable
    {
        Form form = new Form();
        DataGridView grid = new DataGridView();
        /// <summary>
        /// Row indexes that the export reports through its callback.
        /// </summary>
        List<int> progress = new List<int>();

        public GridTests()
        {
            form.Size = new Size(600, 300);
            grid.Dock = DockStyle.Fill;
            form.Controls.Add(grid);
            addColumn("Title", typeof(string));
            addColumn("Price", typeof(decimal));
            addColumn("Date", typeof(DateTime)).DefaultCellStyle.Format = "yyyy-MM-dd";
            addColumn("Note", typeof(string)).Visible = false;
            // The first title holds &, <, >, a line break and an accented letter to test escaping.
            // The third price is null, and the hidden Note must never be exported.
            grid.Rows.Add("Tolkien & <Co>\nÉdition", 12.50m, new DateTime(2020, 1, 2), "n1");
            grid.Rows.Add("Second", 3m, new DateTime(2021, 3, 4), "n2");
            grid.Rows.Add("Third", null, new DateTime(2022, 5, 6), "n3");
            // The form is shown so that the grid has laid-out cells; drag uses their display
            // rectangles.
            form.Show();
            WindowTests.pump();
        }

        public void Dispose()
        {
            form.Close();
        }

        DataGridViewColumn addColumn(string theName, Type theType)
        {
            // Columns.Add returns the new column's index, which is used to fetch the column.
            DataGridViewColumn c = grid.Columns[grid.Columns.Add(theName, theName)];
            c.ValueType = theType;
            // Mono's cells do not take the column's ValueType; the template's is copied.
            c.CellTemplate.ValueType = theType;
            // Nor does a column's InheritedStyle take the grid's font, which the HTML styles read.
            c.DefaultCellStyle.Font = grid.Font;
            return c;
        }

        /// <summary>
        /// Returns every descendant, each parent before its children.
        /// </summary>
        static List<Control> all(Control theParent)
        {
            List<Control> l = new List<Control>();
            foreach (Control c in theParent.Controls)
            {
                l.Add(c);
                l.AddRange(all(c));
            }
            return l;
        }

        /// <summary>
        /// Runs the export while a timer answers the save dialog: a new file name in the temp
        /// folder that starts with theFileName, then Save, or Cancel when theFileName is null.
        /// </summary>
        string export(GridConverterType theType, ArrayList theHeaders, string theFileName)
        {
            // A new name on each run, so that a file left over from an earlier run cannot satisfy
            // File.Exists.
            string file = Path.Combine(Path.GetTempPath(), theFileName + Guid.NewGuid().ToString("N") + ".out");
            Timer t = new Timer();
            t.Interval = 100;
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f.Modal)
                    {
                        t.Stop();
                        // The second ComboBox found in the dialog is used as the file-name box.
                        List<ComboBox> boxes = new List<ComboBox>();
                        foreach (Control c in all(f)) if (c is ComboBox) boxes.Add((ComboBox)c);
                        boxes[1].Text = file;
                        foreach (Control c in all(f))
                            if (c is Button && c.Text == (theFileName == null ? "Cancel" : "Save")) ((Button)c).PerformClick();
                        return;
                    }
            };
            t.Start();
            // The export reports each written row's index as the callback's sender.
            DataGridViewConverter.Run(theType, grid, theHeaders, delegate(object theRow, EventArgs e) { progress.Add((int)theRow); });
            t.Stop();
            // null when the dialog was cancelled or nothing was written.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        [Fact]
        public void exportToHtml()
        {
            // Mono's DataGridView moves columns its own way; the export must follow DisplayIndex.
            grid.Columns["Date"].DisplayIndex = 0;
            Assert.NotEqual(2, grid.Columns["Date"].DisplayIndex);
            string html = export(GridConverterType.ctHTML, null, "x");
            string[] headers = { "Title", "Price", "Date" };
            // The expected header order is worked out by sorting the names by their DisplayIndex.
            // For example, with Date moved to 0, Title at 1 and Price at 2, the row reads Date,
            // Title, Price.
            Array.Sort(new int[] { grid.Columns[0].DisplayIndex, grid.Columns[1].DisplayIndex, grid.Columns[2].DisplayIndex }, headers);
            string row = "";
            foreach (string h in headers) row += "<td class=\"cssHeader\">" + h + "</td>";
            // Whitespace between tags is removed so that the header cells can be matched as one
            // string.
            Assert.Contains(row, html.Replace("\r", "").Replace("\n", "").Replace("\t", ""));
            // & and the angle brackets become entities, the line break becomes <br />, and É
            // becomes &#201;.
            Assert.Contains(">Tolkien &amp; &lt;Co&gt;<br />&#201;dition</td>", html);
            // Cells are written as formatted: 12.50 from the decimal, and the date through
            // yyyy-MM-dd.
            Assert.Contains(">12.50</td>", html);
            Assert.Contains(">2021-03-04</td>", html);
            Assert.DoesNotContain("n1", html);
            // Splitting on "<tr>" gives one piece more than there are rows; minus the header row,
            // that leaves 3 data rows.
            Assert.Equal(3, html.Split(new string[] { "<tr>" }, StringSplitOptions.None).Length - 2);
            // Each row is reported once, in order.
            Assert.Equal(new int[] { 0, 1, 2 }, progress.ToArray());
        }

        [Fact]
        public void exportToTextSelectedRowsAndListedColumns()
        {
            // Rows are selected in the order 2 then 0, yet the export writes them in grid order 0,
            // 2.
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.ClearSelection();
            grid.Rows[2].Selected = true;
            grid.Rows[0].Selected = true;
            // Note is listed but hidden, so only Title and Date are written.
            string text = export(GridConverterType.ctText, new ArrayList(new string[] { "Title", "Date", "Note" }), "x");
            string nl = Environment.NewLine;
            // Every cell is followed by a tab, the header by an empty line, and the title's line
            // break becomes a space.
            Assert.Equal("Title\tDate\t" + nl + nl + "Tolkien & <Co> Édition\t2020-01-02\t" + nl + "Third\t2022-05-06\t" + nl, text);
            Assert.Equal(new int[] { 0, 2 }, progress.ToArray());

            // A cancelled dialog writes no file and reports no rows.
            Assert.Null(export(GridConverterType.ctText, null, null));
            Assert.Equal(2, progress.Count);
            // A file that cannot be opened: the caller gets the real error.
            Assert.Throws<DirectoryNotFoundException>(() => export(GridConverterType.ctText, null, "missing" + Path.DirectorySeparatorChar));
        }

        [Fact]
        public void excelAddresses()
        {
            Assert.True(Sheet.isIndexR1C1("R3C2"));
            Assert.False(Sheet.isIndexR1C1("A1"));
            Assert.False(Sheet.isIndexR1C1(""));
            // Columns count like letters in base 26 with no zero digit: 26 is Z, 27 is AA, 52 is
            // AZ, 702 is ZZ and 703 is AAA. 0 gives an empty string.
            Assert.Equal("", Sheet.columnFromR1C1ToA1(0));
            Assert.Equal("A", Sheet.columnFromR1C1ToA1(1));
            Assert.Equal("Z", Sheet.columnFromR1C1ToA1(26));
            Assert.Equal("AA", Sheet.columnFromR1C1ToA1(27));
            Assert.Equal("AZ", Sheet.columnFromR1C1ToA1(52));
            Assert.Equal("ZZ", Sheet.columnFromR1C1ToA1(702));
            Assert.Equal("AAA", Sheet.columnFromR1C1ToA1(703));
            Assert.Equal("B3", Sheet.indexFromR1C1ToA1("R3C2"));
            // R10C28 gives AB10: the row stays 10, and column 28 = 26 + 2 gives AB.
            Assert.Equal("AB10", Sheet.indexFromR1C1ToA1("R10C28"));
            // Text that is not R1C1, such as B:B, comes back unchanged, while "RxC2" throws
            // FormatException.
            Assert.Equal("B:B", Sheet.indexFromR1C1ToA1("B:B"));
            Assert.Throws<FormatException>(() => Sheet.indexFromR1C1ToA1("RxC2"));
        }

        [Fact]
        public void copySelectedCellsToClipboard()
        {
            grid.Columns["Price"].DefaultCellStyle.Format = "N3";
            grid.ClearSelection();
            // Four cells in rows 0 and 2 are selected, not in column order within the grid.
            grid.Rows[0].Cells[1].Selected = true;
            grid.Rows[0].Cells[2].Selected = true;
            grid.Rows[2].Cells[0].Selected = true;
            grid.Rows[2].Cells[1].Selected = true;
            Util.Util.copyToClipboard(grid);
            // Rows are joined by a newline with none after the last. The null price in row 2 adds
            // nothing, not even a tab.
            Assert.Equal("12.50\t2020-01-02\t" + Environment.NewLine + "Third\t", Clipboard.GetText());
        }

        DragEventArgs drag(object theData, int theRow, int theColumn, DragDropEffects theEffect)
        {
            // The drop point is the cell's centre in screen coordinates, which is the form
            // DragEventArgs carries.
            Rectangle r = grid.GetCellDisplayRectangle(theColumn, theRow, false);
            Point p = grid.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
            // A string array is wrapped as a file drop; anything else is wrapped as plain data.
            DataObject data = theData is string[] ? new DataObject(DataFormats.FileDrop, theData) : new DataObject(theData);
            return new DragEventArgs(data, 0, p.X, p.Y, DragDropEffects.All, theEffect);
        }

        [Fact]
        public void dragAndDropOntoCells()
        {
            // "7.5" parses for the decimal column, so dragging over offers Copy and the drop
            // stores 7.5m.
            DragEventArgs e = drag("7.5", 1, 1, DragDropEffects.None);
            dragDrop.dragOverDataGridView(grid, e);
            Assert.Equal(DragDropEffects.Copy, e.Effect);
            Assert.True(dragDrop.dragDropDataGridView(grid, e, null));
            Assert.Equal(7.5m, grid.Rows[1].Cells[1].Value);

            // Text that does not parse for the column gets no effect, and the drop is refused.
            e = drag("seven", 1, 1, DragDropEffects.None);
            dragDrop.dragOverDataGridView(grid, e);
            Assert.Equal(DragDropEffects.None, e.Effect);
            Assert.False(dragDrop.dragDropDataGridView(grid, drag("seven", 1, 1, DragDropEffects.Copy), null));

            // Date text dropped on the date column is stored as a DateTime.
            e = drag("2023-07-08", 0, 2, DragDropEffects.None);
            dragDrop.dragOverDataGridView(grid, e);
            Assert.Equal(DragDropEffects.Copy, e.Effect);
            Assert.True(dragDrop.dragDropDataGridView(grid, e, null));
            Assert.Equal(new DateTime(2023, 7, 8), grid.Rows[0].Cells[2].Value);

            // A file list puts its first path into the string cell, even with the effect Move.
            Assert.True(dragDrop.dragDropDataGridView(grid, drag(new string[] { "/tmp/a.txt", "/tmp/b.txt" }, 1, 0, DragDropEffects.Move), null));
            Assert.Equal("/tmp/a.txt", grid.Rows[1].Cells[0].Value);

            // The callback sees the dropped value, and returning false vetoes the drop, so the
            // cell keeps its earlier value.
            object seen = null;
            Assert.False(dragDrop.dragDropDataGridView(grid, drag("vetoed", 1, 0, DragDropEffects.Copy),
                delegate(object theValue, DataGridViewCell theCell) { seen = theValue; return false; }));
            Assert.Equal("vetoed", seen);
            Assert.Equal("/tmp/a.txt", grid.Rows[1].Cells[0].Value);
            // A drop whose effect is None is refused.
            Assert.False(dragDrop.dragDropDataGridView(grid, drag("text", 1, 0, DragDropEffects.None), null));

            // The grid's last row is never a target.
            e = drag("text", grid.RowCount - 1, 0, DragDropEffects.None);
            dragDrop.dragOverDataGridView(grid, e);
            Assert.Equal(DragDropEffects.None, e.Effect);
        }
    }

    /// <summary>
    /// A grid bound through a BindingSource to a table whose changes were accepted, so every row
    /// starts out Unchanged.
    /// </summary>
    public class BoundGridTests : IDisposable
    {
        Form form = new Form();
        DataGridView grid = new DataGridView();
        DataTable table = new DataTable("T_MAIN");

        public BoundGridTests()
        {
            table.Columns.Add("ID", typeof(string));
            table.Columns.Add("NAME", typeof(string));
            table.Columns.Add("PRICE", typeof(double));
            table.Rows.Add("a", "Alpha", 1.5);
            table.Rows.Add("b", "Beta", null);
            table.Rows.Add("c", null, 3.0);
            table.AcceptChanges();
            grid.Dock = DockStyle.Fill;
            grid.DataSource = new BindingSource(table, null);
            form.Controls.Add(grid);
            form.Show();
            WindowTests.pump();
        }

        public void Dispose()
        {
            form.Close();
        }

        [Fact]
        public void currentAndSelectedRows()
        {
            // Once the form is shown, the first row is both current and selected.
            Assert.Equal("a", Util.Util.getCurrentId(grid, "ID"));
            Assert.Equal(new object[] { "a" }, Util.Util.getSelectedIds(grid, "ID").ToArray());
            Assert.Same(table.Rows[0], Util.Util.getSelectedRows(grid)[0]);

            // gotoIdInDataGridView finds the row whose ID is "c" and makes column 1 current;
            // CurrentCellAddress is (column, row), so (1, 2).
            Util.Util.gotoIdInDataGridView(grid, "ID", "c", 1);
            Assert.Equal(new Point(1, 2), grid.CurrentCellAddress);
            // An ID of another type (int 2) or an unknown ID leaves the current cell where it was.
            Util.Util.gotoIdInDataGridView(grid, "ID", 2, 0);
            Util.Util.gotoIdInDataGridView(grid, "ID", "zz", 0);
            Assert.Equal(new Point(1, 2), grid.CurrentCellAddress);
            // A null NAME reads as null raw and as "" through the string helper; the double 3.0
            // reads as "3".
            Assert.Null(Util.Util.getCurrentFieldValue(grid, "NAME"));
            Assert.Equal("", Util.Util.getCurrentFieldValueAsString(grid, "NAME"));
            Assert.Equal("3", Util.Util.getCurrentFieldValueAsString(grid, "PRICE"));

            grid.Rows[0].Selected = true;
            grid.Rows[1].Selected = true;
            // The order of the returned IDs is not relied on, hence the sort.
            ArrayList ids = Util.Util.getSelectedIds(grid, "ID");
            ids.Sort();
            Assert.Equal(new object[] { "a", "b" }, ids.ToArray());
            Assert.Equal(2, Util.Util.getSelectedRows(grid).Length);

            // Unknown names such as "NOPE" are ignored, and only the listed columns change.
            Util.Util.setColumnsVisible(grid, new string[] { "NAME", "NOPE" }, false);
            Assert.False(grid.Columns["NAME"].Visible);
            Assert.True(grid.Columns["PRICE"].Visible);
        }

        [Fact]
        public void rowValuesAndChanges()
        {
            Assert.Equal("Alpha", Util.Util.getStringFromRow(table.Rows[0], "NAME"));
            // A null field gives the default passed in, and a null double gives 0. A string field
            // read as a double throws InvalidCastException.
            Assert.Equal("-", Util.Util.getStringFromRow(table.Rows[2], "NAME", "-"));
            Assert.Equal(1.5, Util.Util.getDoubleFromRow(table.Rows[0], "PRICE"));
            Assert.Equal(0.0, Util.Util.getDoubleFromRow(table.Rows[1], "PRICE"));
            Assert.Throws<InvalidCastException>(() => Util.Util.getDoubleFromRow(table.Rows[0], "NAME"));

            // A null row is not changed. A value changed inside BeginEdit counts as a change until
            // CancelEdit undoes it, and an added row counts as a change.
            Assert.False(Util.Util.isRowChanged(null));
            Assert.False(Util.Util.isRowsChanged(table.Rows));
            table.Rows[1].BeginEdit();
            table.Rows[1]["NAME"] = "Bet";
            Assert.True(Util.Util.isRowChanged(table.Rows[1]));
            table.Rows[1].CancelEdit();
            Assert.False(Util.Util.isRowsChanged(table.Rows));
            table.Rows.Add("d", "Delta", 4.0);
            Assert.True(Util.Util.isRowsChanged(table.Rows));
            // An edit ended with EndEdit, and a deletion, are changes until accepted.
            table.AcceptChanges();
            table.Rows[1].BeginEdit();
            table.Rows[1]["NAME"] = "Bet";
            table.Rows[1].EndEdit();
            Assert.True(Util.Util.isRowsChanged(table.Rows));
            table.AcceptChanges();
            table.Rows[0].Delete();
            Assert.True(Util.Util.isRowsChanged(table.Rows));
            // A grid with no data source gives null rather than an empty array.
            Assert.Null(Util.Util.getSelectedRows(new DataGridView()));
        }
    }
}
