/*
 * Exercises the Util helpers: registry values, hashes and dictionaries, parameter tables,
 * comma-text parsing and string splitting. It also covers walking WinForms control trees, and the
 * file, process and assembly helpers. The registry tests put their subkeys under one shared base
 * key. The file tests work in a fresh GUID folder and run shell scripts built by the script
 * helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Galrivia.EasyTables.Tests
{
    // The registry lives under the temporary $HOME of the README's command.
    public class UtilTests
    {
        /// <summary>
        /// Base registry path. The tests write under different subkeys or value names, so their
        /// values stay apart.
        /// </summary>
        const string key = @"Software\EasyTablesTests";

        [Fact]
        public void registryValuesAndHashes()
        {
            // Reading under a subkey that does not exist gives null rather than throwing.
            Assert.Null(Util.Util.loadFromRegister(key + @"\None", "x"));
            Util.Util.saveToRegister(key, "Count", 5);
            Util.Util.saveToRegister(key, "Name", "Books");
            Assert.Equal(5, Util.Util.loadFromRegister(key, "Count"));
            // "NAME" deletes the value saved as "Name", so value names match without regard to
            // case. Deleting under a missing key throws nothing and leaves "Count" in place.
            Util.Util.deleteFromRegister(key, "NAME");
            Util.Util.deleteFromRegister(key + @"\None", "x");
            Assert.Null(Util.Util.loadFromRegister(key, "Name"));
            Assert.Equal(5, Util.Util.loadFromRegister(key, "Count"));

            Hashtable h = new Hashtable();
            h["a"] = "1";
            h["b"] = 2;
            // Only string values come back from the hash round trip: "b" holds an int, and the
            // loaded hash has a single entry.
            Util.Util.saveHashToRegister(key + @"\Hash", h);
            Hashtable back = Util.Util.loadHashFromRegister(key + @"\Hash");
            Assert.Single(back);
            Assert.Equal("1", back["a"]);
            // A missing key yields null, but loading the base key, which holds the plain values
            // saved above, throws InvalidCastException.
            Assert.Null(Util.Util.loadHashFromRegister(key + @"\None"));
            Assert.Throws<InvalidCastException>(() => Util.Util.loadHashFromRegister(key));
        }

        [Fact]
        public void registryDictionaries()
        {
            // Mono's registry gives key names back in lower case.
            Dictionary<string, string> d = new Dictionary<string, string>();
            d["Width"] = "300";
            d["Top"] = "10";
            Util.Util.saveDictionaryToRegister(key + @"\Layouts\main", d);
            Util.Util.saveDictionaryToRegister(key + @"\Layouts\find", new Dictionary<string, string> { { "Width", "120" } });

            // Loading merges into the given dictionary. A stored key overwrites (Width 1 becomes
            // 300) and a new one is added (Top). A key the registry lacks keeps its value (Left
            // stays 7).
            Dictionary<string, string> back = new Dictionary<string, string> { { "Width", "1" }, { "Left", "7" } };
            Util.Util.loadDictionaryFromRegister(key + @"\Layouts\main", back);
            Assert.Equal("300", back["Width"]);
            Assert.Equal("10", back["Top"]);
            Assert.Equal("7", back["Left"]);

            Hashtable all = new Hashtable();
            all["find"] = "not a dictionary";
            // Each subkey of Layouts is loaded as a dictionary under its own name. An existing
            // entry that is not a dictionary, as "find" is here, is left unchanged.
            Util.Util.loadDictionaryHashFromRegister(key + @"\Layouts", all);
            Assert.Equal("300", ((Dictionary<string, string>)all["main"])["Width"]);
            Assert.Equal("not a dictionary", all["find"]);
        }

        [Fact]
        public void propertyTablesAndParameterText()
        {
            DataTable t = Util.Util.createParamsTable("T_PARAMS");
            // Saving a name already present updates its row, so three saves leave two rows. " 10 "
            // comes back as "10", and names match case-sensitively, so "color" gives "".
            Util.Util.saveNameAndValueToPropertyTable(t, "Color", "Red");
            Util.Util.saveNameAndValueToPropertyTable(t, "Size", " 10 ");
            Util.Util.saveNameAndValueToPropertyTable(t, "Color", "Blue");
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal("Blue", Util.Util.loadPropertyForName(t, "Color"));
            Assert.Equal("10", Util.Util.loadPropertyForName(t, "Size"));
            Assert.Equal("", Util.Util.loadPropertyForName(t, "color"));
            t.Rows.Add("Empty", null);
            // Once a row with a null value exists, asking for an absent name throws
            // InvalidCastException instead of returning "".
            Assert.Throws<InvalidCastException>(() => Util.Util.loadPropertyForName(t, "Missing"));

            // In "a=1, \"b=x,y\", c, a=2=3" the quoted part stays one item, yet b gets only "x".
            // "c" has no "=" and is dropped. The later "a=2=3" replaces a with "2". Empty text
            // gives null rather than an empty dictionary.
            Dictionary<string, string> p = Util.Util.getDictionaryFromParamsAsTStringsCommaText("a=1, \"b=x,y\", c, a=2=3");
            Assert.Equal(2, p.Count);
            Assert.Equal("2", p["a"]);
            Assert.Equal("x", p["b"]);
            Assert.Null(Util.Util.getDictionaryFromParamsAsTStringsCommaText(""));

            // The separator may have several characters. A trailing separator adds no empty item,
            // but a leading or doubled one does.
            Assert.Equal(new string[] { "a", "b", "c" }, Util.Util.stringSplit("a::b::c", "::").ToArray());
            Assert.Equal(new string[] { "a", "b" }, Util.Util.stringSplit("a,b,", ",").ToArray());
            Assert.Equal(new string[] { "a", "", "b" }, Util.Util.stringSplit("a,,b", ",").ToArray());
            Assert.Equal(new string[] { "abc" }, Util.Util.stringSplit("abc", ",").ToArray());
            Assert.Equal(new string[] { "", "a", "b" }, Util.Util.stringSplit(",a,b", ",").ToArray());
        }

        [Fact]
        public void formControls()
        {
            // The text box, combo, grid and date picker sit inside a panel and a group box, so
            // every helper must descend through nested containers.
            using (Form f = new Form())
            {
                Panel panel = new Panel();
                GroupBox group = new GroupBox();
                TextBox text = new TextBox();
                text.Name = "textName";
                text.Text = "x";
                Button button = new Button();
                ComboBox combo = new ComboBox();
                DataGridView grid = new DataGridView();
                DateTimePicker date = new DateTimePicker();
                date.ShowCheckBox = true;
                date.Checked = true;
                group.Controls.Add(combo);
                group.Controls.Add(grid);
                group.Controls.Add(date);
                panel.Controls.Add(group);
                panel.Controls.Add(text);
                f.Controls.Add(panel);
                f.Controls.Add(button);

                // Read-only mode sets ReadOnly on text boxes and grids and disables buttons,
                // combos and date pickers, but group boxes stay enabled. Passing false undoes
                // this.
                Util.Util.setControlsReadOnly(f, true);
                Assert.True(text.ReadOnly);
                Assert.False(button.Enabled);
                Assert.False(combo.Enabled);
                Assert.True(grid.ReadOnly);
                Assert.False(date.Enabled);
                Assert.True(group.Enabled);
                Util.Util.setControlsReadOnly(f, false);
                Assert.False(text.ReadOnly);
                Assert.True(combo.Enabled);

                // Lookup ignores case and also matches the root control itself. It returns null
                // for an unknown name or a null root.
                Assert.Same(text, Util.Util.getControlByName(f, "TEXTNAME"));
                f.Name = "formMain";
                Assert.Same(f, Util.Util.getControlByName(f, "formMain"));
                Assert.Null(Util.Util.getControlByName(f, "nothing"));
                Assert.Null(Util.Util.getControlByName(null, "textName"));

                // Clearing empties text and unchecks a date picker whose check box is shown.
                Util.Util.clearAllControls(f);
                Assert.Equal("", text.Text);
                Assert.False(date.Checked);
            }
        }

        /// <summary>
        /// Writes a sh script to a unique temp file and waits for chmod to make it executable, so
        /// it can be run at once.
        /// </summary>
        static string script(string theBody)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sh");
            File.WriteAllText(file, "#!/bin/sh\n" + theBody + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + file).WaitForExit();
            return file;
        }

        [Fact]
        public void filesAndProcesses()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Sub", "Empty"));
            File.WriteAllText(Path.Combine(folder, "Sub", "old.txt"), "12345");
            Assert.Equal(5, Util.Util.getFileSize(Path.Combine(folder, "Sub", "old.txt")));
            // A limit one day back is older than the new file, so nothing is deleted; a limit one
            // minute ahead removes it. With false, emptied folders remain. With true, the whole
            // tree goes, root included, and a later call on the missing folder does not throw.
            Util.Util.deleteFilesFormFolderWithCreatingDateTimeLessThenValue(folder, DateTime.Now.AddDays(-1), true);
            Assert.True(File.Exists(Path.Combine(folder, "Sub", "old.txt")));
            Util.Util.deleteFilesFormFolderWithCreatingDateTimeLessThenValue(folder, DateTime.Now.AddMinutes(1), false);
            Assert.False(File.Exists(Path.Combine(folder, "Sub", "old.txt")));
            Assert.True(Directory.Exists(Path.Combine(folder, "Sub", "Empty")));
            Util.Util.deleteFilesFormFolderWithCreatingDateTimeLessThenValue(folder, DateTime.Now.AddMinutes(1), true);
            Assert.False(Directory.Exists(folder));
            Util.Util.deleteFilesFormFolderWithCreatingDateTimeLessThenValue(folder, DateTime.Now, true);

            // Both the temp path and an empty path report a non-removable drive.
            Assert.False(Util.Util.isDriveRemovable(Path.GetTempPath()));
            Assert.False(Util.Util.isDriveRemovable(""));

            string marker = Path.GetTempFileName();
            File.Delete(marker);
            Util.Util.runProcess(script("echo ran > " + marker));
            // runProcess does not wait for the script, so the test polls up to 50 times, 100 ms
            // apart, for the marker.
            for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
            Assert.True(File.Exists(marker));

            // The editor stays open a moment, as a windowed one does; WaitForInputIdle throws for a
            // process that has already exited.
            string editor = script("sleep 0.5; printf ' edited' >> \"$1\"");
            // The script receives the edited file's path as $1. With true the changed text comes
            // back; with false the result is empty.
            Assert.Equal("Title edited", Util.Util.editInExternalEditor(editor, "Title", true));
            Assert.Equal("", Util.Util.editInExternalEditor(editor, "Title", false));

            // Loading by simple name adds the assembly to the current AppDomain. An unknown name
            // throws FileNotFoundException.
            Util.Util.loadAssembly("Microsoft.VisualStudio.CodeCoverage.Shim");
            Assert.Contains(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "Microsoft.VisualStudio.CodeCoverage.Shim");
            Assert.Throws<FileNotFoundException>(() => Util.Util.loadAssembly("NoSuchAssembly"));
        }
    }
}
