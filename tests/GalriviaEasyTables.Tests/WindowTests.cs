/*
 * Shows template-based windows on a real message loop and checks how they store and restore layout
 * and take parameters. GridWindow and ParamWindow subclass two templates to expose a named grid,
 * read-only and drop state, and a count of access checks. Window tests show, pump, change, close
 * and reopen, then compare size, position and column settings held in TuningSaver. Other tests
 * cover the screen-bounds check, the grid sort round trip, tuning defaults and the Id conversion
 * helpers in Common.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Galrivia.EasyTables.Template;
using Galrivia.EasyTables.Util;
using Xunit;

namespace Galrivia.EasyTables.Tests
{
    /// <summary>
    /// One named three-column grid. Its name prefixes the saved column keys, such as
    /// gridMain_ColumnOrder_0.
    /// </summary>
    public class GridWindow : FormTemplate_0_0
    {
        public DataGridView grid = new DataGridView();

        public GridWindow()
        {
            grid.Name = "gridMain";
            grid.Columns.Add("A", "A");
            grid.Columns.Add("B", "B");
            grid.Columns.Add("C", "C");
            Controls.Add(grid);
        }
    }

    /// <summary>
    /// Exposes protected template state and counts calls to the access-check hook.
    /// </summary>
    public class ParamWindow : FormTemplate_0_1
    {
        public int checks;
        public bool IsReadOnly { get { return ReadOnly; } }
        public bool AllowDrop2 { get { return _allowDrop; } }
        protected override void checkAccessToControls() { checks++; }
    }

    // The windows are shown under Xvfb. The registry lives under the temporary $HOME of the
    // README's command.
    public class WindowTests
    {
        /// <summary>
        /// Runs five passes of the message loop so queued show and close work is handled before the
        /// asserts.
        /// </summary>
        internal static void pump()
        {
            for (int i = 0; i < 5; i++) Application.DoEvents();
        }

        /// <summary>
        /// Returns each column's DisplayIndex, indexed by column position.
        /// </summary>
        static int[] displayOrder(DataGridView theGrid)
        {
            int[] order = new int[theGrid.ColumnCount];
            for (int i = 0; i < order.Length; i++) order[i] = theGrid.Columns[i].DisplayIndex;
            return order;
        }

        [Fact]
        public void windowAndGridSettingsKeptBetweenRuns()
        {
            GridWindow f = new GridWindow();
            f.Show();
            pump();
            // The template's image list holds six images once the window is shown.
            Assert.Equal(6, f.imageListMain.Images.Count);
            f.Size = new Size(420, 310);
            f.Location = new Point(30, 40);
            f.grid.Columns[0].Width = 150;
            // Moving column C to the front must change the display order, which is checked before
            // it is saved.
            f.grid.Columns[2].DisplayIndex = 0;
            int[] order = displayOrder(f.grid);
            Assert.NotEqual(new int[] { 0, 1, 2 }, order);
            f.Close();
            pump();

            // The new window must read the settings back from the registry.
            TuningSaver.getDictionary("GridWindow").Clear();

            GridWindow g = new GridWindow();
            g.Show();
            pump();
            Assert.Equal(new Size(420, 310), g.Size);
            Assert.Equal(new Point(30, 40), g.Location);
            Assert.Equal(150, g.grid.Columns[0].Width);
            // Mono's DataGridView does not reorder columns correctly when DisplayIndex is set, so
            // the order is checked as read back from the registry.
            for (int i = 0; i < order.Length; i++)
                Assert.Equal(order[i].ToString(), TuningSaver.getDictionary("GridWindow")["gridMain_ColumnOrder_" + i]);
            g.Close();
        }

        [Fact]
        public void formSizeOutsideTheScreenIsReplaced()
        {
            // Width 20 is too small and the height is one pixel over the screen, so both become a
            // third of the screen. Left at three screen widths lies off screen, so the form is
            // centred horizontally. Top -5 is kept.
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            Dictionary<string, string> d = new Dictionary<string, string>();
            d["Width"] = "20";
            d["Height"] = (screen.Height + 1).ToString();
            d["Left"] = (screen.Width * 3).ToString();
            d["Top"] = "-5";
            using (Form f = new Form())
            {
                Util.Util.formSizeFromDictionary(f, d);
                Assert.Equal(screen.Width / 3, f.Width);
                Assert.Equal(screen.Height / 3, f.Height);
                Assert.Equal(new Point((screen.Width - f.Width) / 2, -5), f.Location);
                // With no Left stored, the location set just before is left as it is.
                d.Remove("Left");
                f.Location = new Point(1, 2);
                Util.Util.formSizeFromDictionary(f, d);
                Assert.Equal(new Point(1, 2), f.Location);
            }
        }

        [Fact]
        public void gridSortAndTuningValues()
        {
            using (Form f = new Form())
            {
                DataGridView g = new DataGridView();
                g.Name = "g";
                g.Columns.Add("A", "A");
                g.Columns.Add("B", "B");
                g.Rows.Add("2", "x");
                g.Rows.Add("1", "y");
                f.Controls.Add(g);
                // A descending sort on column 1 is saved as SortedColumn "1" and SortOrder "1".
                // After re-sorting by column 0, loading the dictionary restores column 1
                // descending.
                g.Sort(g.Columns[1], System.ComponentModel.ListSortDirection.Descending);
                Dictionary<string, string> d = new Dictionary<string, string>();
                Util.Util.gridTuningToDictionary(g, d);
                Assert.Equal("1", d["g_SortedColumn"]);
                Assert.Equal("1", d["g_SortOrder"]);
                g.Sort(g.Columns[0], System.ComponentModel.ListSortDirection.Ascending);
                Util.Util.gridTuningFromDictionary(g, d);
                Assert.Equal(1, g.SortedColumn.Index);
                Assert.Equal(SortOrder.Descending, g.SortOrder);
            }

            Dictionary<string, string> t = new Dictionary<string, string>();
            // An empty name is ignored, so one entry remains. Text that is not an int, like "x",
            // yields the given default of 7. A missing key yields its default, but converting "x"
            // to bool throws FormatException.
            Util.Util.setTuningToDictionary(t, "n", "x");
            Util.Util.setTuningToDictionary(t, "", "ignored");
            Assert.Single(t);
            Assert.Equal(7, Util.Util.getTuningFromDictionary(t, "n", 7));
            Assert.True(Util.Util.getTuningFromDictionary(t, "missing", true));
            Assert.Throws<FormatException>(() => Util.Util.getTuningFromDictionary(t, "n", false));
        }

        [Fact]
        public void windowParameters()
        {
            ParamWindow f = new ParamWindow();
            Dictionary<InOutParams, object> p = new Dictionary<InOutParams, object>();
            p[InOutParams.readOnly] = true;
            p[InOutParams.allowDrop] = true;
            // beforeRun applies readOnly and allowDrop, keeps the same dictionary object, runs the
            // access check once and returns true. Showing runs the check a second time.
            Assert.True(f.beforeRun(p));
            Assert.True(f.IsReadOnly);
            Assert.True(f.AllowDrop2);
            Assert.Equal(1, f.checks);
            Assert.Same(p, f.InOutParam);
            f.Show();
            pump();
            Assert.Equal(2, f.checks);
            // The close button disposes the window.
            f.buttonClose.PerformClick();
            pump();
            Assert.True(f.IsDisposed);

            // readOnly must hold a bool; a string makes setting InOutParam throw
            // InvalidCastException.
            p[InOutParams.readOnly] = "yes";
            Assert.Throws<InvalidCastException>(() => new ParamWindow().InOutParam = p);
        }

        [Fact]
        public void commonIdHelpers()
        {
            Dictionary<InOutParams, object> d = new Dictionary<InOutParams, object>();
            // Decimal 12.9 truncates to 12 and reads as "12". Numeric text parses, and other text
            // is returned as text but throws FormatException as an integer. An ArrayList gives its
            // first item, and an empty one gives ciNewId. Null gives csNewId, and a missing Id
            // throws KeyNotFoundException.
            Common.addOrReplaceToDictionary(d, InOutParams.Id, 5);
            Assert.Equal(5, Common.getIdFromDictionaryAsInteger(d));
            Common.addOrReplaceToDictionary(d, InOutParams.Id, 12.9m);
            Assert.Equal(12, Common.getIdFromDictionaryAsInteger(d));
            Assert.Equal("12", Common.getIdFromDictionaryAsString(d));
            Common.addOrReplaceToDictionary(d, InOutParams.Id, "42");
            Assert.Equal(42, Common.getIdFromDictionaryAsInteger(d));
            Common.addOrReplaceToDictionary(d, InOutParams.Id, "abc");
            Assert.Equal("abc", Common.getIdFromDictionaryAsString(d));
            Assert.Throws<FormatException>(() => Common.getIdFromDictionaryAsInteger(d));
            Common.addOrReplaceToDictionary(d, InOutParams.Id, new ArrayList(new object[] { 7, 8 }));
            Assert.Equal(7, Common.getIdFromDictionaryAsInteger(d));
            Common.addOrReplaceToDictionary(d, InOutParams.Id, new ArrayList());
            Assert.Equal(Common.ciNewId, Common.getIdFromDictionaryAsInteger(d));
            Common.addOrReplaceToDictionary(d, InOutParams.Id, null);
            Assert.Equal(Common.csNewId, Common.getIdFromDictionaryAsString(d));
            Assert.Throws<KeyNotFoundException>(() => Common.getIdFromDictionaryAsInteger(new Dictionary<InOutParams, object>()));

            DataTable t = new DataTable();
            t.Columns.Add("ID", typeof(object));
            t.Rows.Add(3);
            t.Rows.Add(4.0m);
            t.Rows.Add("x");
            BindingSource bs = new BindingSource(t, null);
            // The integer form keeps only rows whose ID converts (3 and 4.0) and drops "x"; the
            // string form keeps all three as text.
            Common.addOrReplaceIdsToDictionaryAsInteger(d, bs, "ID");
            Assert.Equal(new object[] { 3, 4 }, ((ArrayList)d[InOutParams.Ids]).ToArray());
            Common.addOrReplaceIdsToDictionaryAsString(d, bs, "ID");
            Assert.Equal(new object[] { "3", "4", "x" }, ((ArrayList)d[InOutParams.Ids]).ToArray());
        }
    }
}
