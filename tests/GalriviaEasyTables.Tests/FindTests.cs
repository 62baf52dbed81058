/*
 * Drives FormFind through its own controls. startFind keeps a single dialog open. Find calls back
 * with the trimmed text, the caller's column and position, and the options. nextFind passes on the
 * next position, or with 0 reports the end. The stop handler runs when stopFind closes the dialog
 * and when the user does, and a new dialog keeps the last options and the text history.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Galrivia.EasyTables.Template;
using Xunit;

namespace Galrivia.EasyTables.Tests
{
    // The find dialog, driven through its own controls.
    public class FindTests
    {
        /// <summary>
        /// found records each callback as one pipe-joined line; stops counts calls to the stop
        /// handler.
        /// </summary>
        List<string> found = new List<string>();
        int stops;

        void onFind(object theSender, string theText, int theColumn, int thePosition, bool theMatchCase, bool theWholeWord, bool theSearchUp)
        {
            found.Add(string.Format("{0}|{1}|{2}|{3}|{4}|{5}", theText, theColumn, thePosition, theMatchCase, theWholeWord, theSearchUp));
        }

        void onStop(object theSender, EventArgs e)
        {
            Assert.Equal(123, theSender);
            stops++;
        }

        static List<FormFind> dialogs()
        {
            List<FormFind> l = new List<FormFind>();
            // Only FormFind windows that are still alive are counted.
            foreach (Form f in Application.OpenForms)
                if (f is FormFind && !f.IsDisposed) l.Add((FormFind)f);
            return l;
        }

        static T control<T>(Form theForm, string theName) where T : Control
        {
            return (T)Util.Util.getControlByName(theForm, theName);
        }

        /// <summary>
        /// Runs theAction while a timer closes the first modal window that opens and returns the
        /// text fields of that window joined.
        /// </summary>
        internal static string closeModal(Action theAction)
        {
            string text = null;
            // A WinForms Timer ticks through the message loop on the UI thread, so it keeps
            // ticking while theAction runs a modal window's own loop.
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f.Modal)
                    {
                        text = "";
                        foreach (FieldInfo fi in f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                            if (fi.FieldType == typeof(string)) text += fi.GetValue(f) + "|";
                        t.Stop();
                        f.Close();
                        return;
                    }
            };
            t.Start();
            theAction();
            // text stays null when no modal window appeared before theAction returned.
            t.Stop();
            return text;
        }

        [Fact]
        public void findDialog()
        {
            // A second startFind while a dialog is open neither opens another nor changes its
            // title; the callbacks carry the first call's column 2 and position 5.
            FormFind.startFind("Find in Books", 2, 5, onFind, onStop);
            FormFind.startFind("Again", 0, 0, onFind, onStop);
            WindowTests.pump();
            List<FormFind> open = dialogs();
            Assert.Single(open);
            FormFind d = open[0];
            Assert.Equal("Find in Books", d.Text);
            Assert.Equal(7, d.imageListMain.Images.Count);

            ComboBox text = control<ComboBox>(d, "comboBoxFind");
            Button find = control<Button>(d, "buttonFind");
            // Find with no text shows a message instead of calling back.
            string message = closeModal(delegate { find.PerformClick(); });
            Assert.Contains("Nothing to find!", message);
            Assert.Empty(found);

            // The text reaches the callback trimmed, and whole word reports True although it was
            // never set here.
            text.Text = "  tolkien ";
            control<CheckBox>(d, "checkBoxMatchCase").Checked = true;
            find.PerformClick();
            Assert.Equal(new string[] { "tolkien|2|5|True|True|False" }, found.ToArray());
            // Find stays disabled until nextFind hands over a position; the next search then
            // starts from it, as "|9|" shows.
            Assert.False(find.Enabled);
            FormFind.nextFind(9);
            Assert.True(find.Enabled);
            text.Text = "hobbit";
            control<CheckBox>(d, "checkBoxWholeWord").Checked = false;
            control<CheckBox>(d, "checkBoxSearchUp").Checked = true;
            find.PerformClick();
            Assert.Equal("hobbit|2|9|True|False|True", found[1]);
            // nextFind(0) marks the end of the search and shows a message about the ending point.
            Assert.Contains("ending point", closeModal(delegate { FormFind.nextFind(0); }));

            // stopFind closes the dialog and calls onStop exactly once.
            FormFind.stopFind();
            WindowTests.pump();
            Assert.Equal(1, stops);
            Assert.Empty(dialogs());

            // The new dialog starts with the last options and lists the searched texts newest
            // first.
            FormFind.startFind("Find", 0, 0, onFind, onStop);
            WindowTests.pump();
            d = dialogs()[0];
            Assert.True(control<CheckBox>(d, "checkBoxMatchCase").Checked);
            Assert.False(control<CheckBox>(d, "checkBoxWholeWord").Checked);
            Assert.True(control<CheckBox>(d, "checkBoxSearchUp").Checked);
            ComboBox.ObjectCollection history = control<ComboBox>(d, "comboBoxFind").Items;
            object[] items = new object[history.Count];
            history.CopyTo(items, 0);
            Assert.Equal(new object[] { "hobbit", "tolkien" }, items);

            // Closed by the user: the next startFind opens a new dialog.
            d.Close();
            WindowTests.pump();
            Assert.Equal(2, stops);
            FormFind.startFind("Find", 0, 0, onFind, onStop);
            Assert.Single(dialogs());
            FormFind.stopFind();
            WindowTests.pump();
        }
    }
}
