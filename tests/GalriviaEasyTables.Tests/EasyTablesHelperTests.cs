/*
 * xUnit tests of EasyTablesHelper against the real data root. They cover first-start setup of
 * folders and files, data and backup file naming, loading and saving the config and default data
 * sources, bringing old files up to date, text forms of settings, icon fields and localised texts.
 * The tests share files under one root, and some of them edit, delete and recreate those files, so
 * parallel runs are switched off for the whole assembly.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Galrivia.EasyTables;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galrivia.EasyTables.Tests
{
    // The README's command runs these with HOME set to a new temporary folder, so the data root
    // ($HOME\EasyTables) is the tests' own.
    public class EasyTablesHelperTests
    {
        /// <summary>
        /// Read once; every expected path below is built from it with backslash separators,
        /// matching how the helper joins its own paths.
        /// </summary>
        static string root = EasyTablesHelper.getDataRootFolderName();

        [Fact]
        public void firstStartMakesFoldersAndFilesAndKeepsExistingOnes()
        {
            // Called first so that the folders and files exist whichever test xUnit happens to run
            // first.
            EasyTablesHelper.checkConfigAndDefaultDataSetBeforeStart();
            foreach (string f in new string[] { "Data", "Config", "Deleted", "Backup", "Files" })
                Assert.True(Directory.Exists(root + @"\" + f), f);
            Assert.True(File.Exists(EasyTablesHelper.getConfigDataSourceFileName()));
            Assert.True(File.Exists(EasyTablesHelper.getDefaultDataSourceFileName()));

            // The config file is edited so that a second call can be seen to leave an existing
            // file alone: the text must stay exactly as written.
            string config = EasyTablesHelper.getConfigDataSourceFileName();
            string kept = File.ReadAllText(config).Replace("File name", "File name kept");
            File.WriteAllText(config, kept);
            EasyTablesHelper.checkConfigAndDefaultDataSetBeforeStart();
            Assert.Equal(kept, File.ReadAllText(config));
            // Once the file is deleted, the next call writes a new one, and the edit is gone.
            File.Delete(config);
            EasyTablesHelper.checkConfigAndDefaultDataSetBeforeStart();
            Assert.DoesNotContain("File name kept", File.ReadAllText(config));
        }

        [Fact]
        public void dataFileNames()
        {
            // A name without a folder goes into Data and gets .xml added even after another
            // extension: "Books.XML" becomes "Books.XML.xml". A rooted path such as "/tmp/Books"
            // keeps its folder and only gains the extension.
            string full = EasyTablesHelper.getDataFullFileName("Books");
            Assert.Equal(root + @"\Data\Books.xml", full);
            Assert.Equal(root + @"\Data\Books.XML.xml", EasyTablesHelper.getDataFullFileName("Books.XML"));
            Assert.Equal("/tmp/Books.xml", EasyTablesHelper.getDataFullFileName("/tmp/Books"));
            // Only a file directly in Data counts; one in a subfolder, or a bare name, does not.
            Assert.True(EasyTablesHelper.isFileNameFromDataFolder(full));
            Assert.False(EasyTablesHelper.isFileNameFromDataFolder(root + @"\Data\Sub\Books.xml"));
            Assert.False(EasyTablesHelper.isFileNameFromDataFolder("Books.xml"));
            // The short form drops the Data folder and adds .xml; a file elsewhere keeps its full
            // path.
            Assert.Equal("Books.xml", EasyTablesHelper.getDataShortFileNameIfPossible(root + @"\Data\Books"));
            Assert.Equal("/tmp/Books.xml", EasyTablesHelper.getDataShortFileNameIfPossible("/tmp/Books.xml"));

            // Backup names put a four-digit group, two two-digit groups and a six-digit group,
            // joined by underscores, in front of the short file name. Copies of deleted files go
            // to Deleted even when the source lies outside Data.
            Assert.Matches(@"\\Backup\\\d{4}_\d\d_\d\d_\d{6}_Books\.xml$", EasyTablesHelper.getBackupFullFileName(full));
            Assert.Matches(@"\\Deleted\\\d{4}_\d\d_\d\d_\d{6}_Books\.xml$", EasyTablesHelper.getBackupDeletedFullFileName("/tmp/Books"));
            Assert.StartsWith(root, EasyTablesHelper.getBackupFullFileName(full));
            Assert.Equal(root + @"\Config\log.txt", EasyTablesHelper.getLogFileName());
            // Asking for the report folder also creates it.
            Assert.Equal(root + @"\Reports", EasyTablesHelper.getReportFolderName());
            Assert.True(Directory.Exists(root + @"\Reports"));
        }

        [Fact]
        public void configDataSourceAndColumnTypes()
        {
            EasyTablesHelper.checkConfigAndDefaultDataSetBeforeStart();
            DataSet config = new DataSet();
            // The shipped config has 14 column types; lookups return the T_COLUMN_TYPE row by its
            // ID.
            EasyTablesHelper.loadConfigDataSource(config);
            Assert.Equal(14, config.Tables["T_COLUMN_TYPE"].Rows.Count);
            Assert.Equal("File name", EasyTablesHelper.getColumnTypeRowById(config, "FILE NAME")["NAME"]);
            Assert.Equal("de-DE", EasyTablesHelper.getColumnTypeRowById(config, "CURRENCY EURO")["CULTURE"]);
            // An ID containing a quote, a null ID, or a DataSet without the table each give null
            // rather than an exception.
            Assert.Null(EasyTablesHelper.getColumnTypeRowById(config, "it's"));
            Assert.Null(EasyTablesHelper.getColumnTypeRowById(config, null));
            Assert.Null(EasyTablesHelper.getColumnTypeRowById(new DataSet(), "STRING"));

            // A new data source and one deleted column type are saved together; saving leaves the
            // DataSet without pending changes.
            DataRow r = config.Tables["T_DATASOURCE"].NewRow();
            r["ID"] = EasyTablesHelper.getNewId();
            r["NAME"] = "Books";
            config.Tables["T_DATASOURCE"].Rows.Add(r);
            config.Tables["T_COLUMN_TYPE"].Rows[0].Delete();
            EasyTablesHelper.saveConfigDataSource(config);
            Assert.False(config.HasChanges());

            // Reloading shows both edits: the new row is found by its key, and 13 types remain.
            DataSet again = new DataSet();
            EasyTablesHelper.loadConfigDataSource(again);
            Assert.Equal("Books", again.Tables["T_DATASOURCE"].Rows.Find(r["ID"])["NAME"]);
            Assert.Equal(13, again.Tables["T_COLUMN_TYPE"].Rows.Count);
            // debugCreateConfigDataSource brings the count back to 14, with IMAGE's IS_USED false
            // afterwards. The result is saved because the other tests read the same file.
            EasyTablesHelper.debugCreateConfigDataSource(again, null);
            Assert.Equal(14, again.Tables["T_COLUMN_TYPE"].Rows.Count);
            Assert.Equal(false, EasyTablesHelper.getColumnTypeRowById(again, "IMAGE")["IS_USED"]);
            EasyTablesHelper.saveConfigDataSource(again);

            DataSet def = new DataSet();
            // CREATE_DT counts as a default column of the default data source; TITLE does not.
            EasyTablesHelper.loadDefaultDataSource(def);
            Assert.True(EasyTablesHelper.isDefaultDataColumn(def, "CREATE_DT"));
            Assert.False(EasyTablesHelper.isDefaultDataColumn(def, "TITLE"));
        }

        [Fact]
        public void defaultDataSourceSavedFromItsMainTable()
        {
            EasyTablesHelper.checkConfigAndDefaultDataSetBeforeStart();
            DataSet config = new DataSet();
            EasyTablesHelper.loadConfigDataSource(config);
            DataSet def = new DataSet();
            EasyTablesHelper.loadDefaultDataSource(def);
            // The shipped default file has two T_COLUMN rows and no data sources.
            Assert.Equal(2, def.Tables["T_COLUMN"].Rows.Count);
            Assert.Equal(0, def.Tables["T_DATASOURCE"].Rows.Count);

            // A column added straight to T_MAIN, with only a Caption, is enough for
            // saveDefaultDataSource to describe it in T_COLUMN.
            def.Tables["T_MAIN"].Columns.Add("TITLE", typeof(string)).Caption = "Title";
            EasyTablesHelper.saveDefaultDataSource(config, def);
            DataSet again = new DataSet();
            EasyTablesHelper.loadDefaultDataSource(again);
            // Its T_COLUMN row takes NAME from the caption, the type STRING for a string column,
            // and IS_VISIBLE false.
            DataRow[] rows = again.Tables["T_COLUMN"].Select("ID='TITLE'");
            Assert.Equal("Title", rows[0]["NAME"]);
            Assert.Equal("STRING", rows[0]["ID_COLUMN_TYPE"]);
            Assert.Equal(false, rows[0]["IS_VISIBLE"]);
            // The existing CREATE_DT description survives the save with DATE AND TIME and
            // IS_SELECTING true.
            rows = again.Tables["T_COLUMN"].Select("ID='CREATE_DT'");
            Assert.Equal("DATE AND TIME", rows[0]["ID_COLUMN_TYPE"]);
            Assert.Equal(true, rows[0]["IS_SELECTING"]);
            // The changed default file is deleted and written again, so that later tests see the
            // shipped one.
            File.Delete(EasyTablesHelper.getDefaultDataSourceFileName());
            EasyTablesHelper.checkConfigAndDefaultDataSetBeforeStart();
        }

        [Fact]
        public void oldFilesGainTheNewColumns()
        {
            // A minimal old file: T_COLUMN with only ID and one row, and T_DATASOURCE with only
            // ID.
            DataSet ds = new DataSet();
            ds.Tables.Add("T_COLUMN").Columns.Add("ID");
            ds.Tables["T_COLUMN"].Rows.Add("A");
            ds.Tables.Add("T_DATASOURCE").Columns.Add("ID");
            EasyTablesHelper.checkDataSetMainColumns(ds);
            // New columns get their proper types, and existing rows hold DBNull in them.
            Assert.Equal(typeof(bool), ds.Tables["T_COLUMN"].Columns["IS_COMBOBOX"].DataType);
            Assert.True(ds.Tables["T_COLUMN"].Rows[0].IsNull("EXPRESSION"));
            foreach (string c in new string[] { "PASSWORD", "IS_ENCRYPT", "ADD_INS_ASSEMBLY_FILE_NAME", "ADD_INS_CLASS_NAME" })
                Assert.True(ds.Tables["T_DATASOURCE"].Columns.Contains(c), c);
            // Adding the columns changes only the schema; no row is left modified.
            Assert.False(ds.HasChanges());
        }

        [Fact]
        public void settingValuesAsText()
        {
            // Named colours are written by name and others round-trip by ARGB value. The
            // comparison uses ToArgb because Color equality also compares names.
            Assert.Equal("Red", EasyTablesHelper.getStringFromColor(Color.Red));
            Color c = Color.FromArgb(255, 1, 2, 3);
            Assert.Equal(c.ToArgb(), EasyTablesHelper.getColorFromString(EasyTablesHelper.getStringFromColor(c), Color.Blue).ToArgb());
            Assert.Equal(Color.Red, EasyTablesHelper.getColorFromString("Red", Color.Blue));
            // An unknown name, "0" or an empty string each give the fallback colour.
            Assert.Equal(Color.Blue, EasyTablesHelper.getColorFromString("NoSuchColour", Color.Blue));
            Assert.Equal(Color.Blue, EasyTablesHelper.getColorFromString("0", Color.Blue));
            Assert.Equal(Color.Blue, EasyTablesHelper.getColorFromString("", Color.Blue));

            // Either '.' or ',' is accepted as the decimal separator, but text with a group
            // separator such as "1,234.5" is not read and gives the fallback 7.
            Assert.Equal(1.5m, EasyTablesHelper.getDecimalFromString("1.5", 7m));
            Assert.Equal(1.5m, EasyTablesHelper.getDecimalFromString("1,5", 7m));
            Assert.Equal(2.25m, EasyTablesHelper.getDecimalFromString(EasyTablesHelper.getStringFromDecimal(2.25m), 7m));
            Assert.Equal(7m, EasyTablesHelper.getDecimalFromString("1,234.5", 7m));
            Assert.Equal(7m, EasyTablesHelper.getDecimalFromString("abc", 7m));

            // Combined flags round-trip; a single name matches regardless of case, "plain" gives
            // Regular and null gives the fallback.
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, EasyTablesHelper.getFontStyleFromString(EasyTablesHelper.getStringFromFontStyle(FontStyle.Bold | FontStyle.Italic), FontStyle.Underline));
            Assert.Equal(FontStyle.Strikeout, EasyTablesHelper.getFontStyleFromString("strikeout", FontStyle.Underline));
            Assert.Equal(FontStyle.Regular, EasyTablesHelper.getFontStyleFromString("plain", FontStyle.Underline));
            Assert.Equal(FontStyle.Underline, EasyTablesHelper.getFontStyleFromString(null, FontStyle.Underline));

            // Alignment text is trimmed and matched regardless of case to a Middle value: " right
            // " gives MiddleRight, while "top" gives TopLeft.
            Assert.Equal(DataGridViewContentAlignment.MiddleRight, EasyTablesHelper.getDataGridViewContentAlignment(" right ", DataGridViewContentAlignment.TopLeft));
            Assert.Equal(DataGridViewContentAlignment.MiddleCenter, EasyTablesHelper.getDataGridViewContentAlignment("Center", DataGridViewContentAlignment.TopLeft));
            Assert.Equal(DataGridViewContentAlignment.TopLeft, EasyTablesHelper.getDataGridViewContentAlignment("top", DataGridViewContentAlignment.TopLeft));

            // Util's form is eight lowercase hex digits with alpha first: blue is ff, 00, 00, ff.
            // Reading it trims spaces, and text that is not hex gives Black, since there is no
            // fallback parameter.
            Assert.Equal("ff0000ff", Util.Util.getArgbFromColor(Color.Blue));
            Assert.Equal(Color.Blue.ToArgb(), Util.Util.getColorFromArgb(" ff0000ff ").ToArgb());
            Assert.Equal(Color.Black, Util.Util.getColorFromArgb("blue"));
        }

        [Fact]
        public void iconAndImageFields()
        {
            // One row holds an icon saved to bytes, the other holds DBNull.
            DataTable t = new DataTable();
            t.Columns.Add("ICON", typeof(byte[]));
            MemoryStream ms = new MemoryStream();
            SystemIcons.Application.Save(ms);
            t.Rows.Add(ms.ToArray());
            t.Rows.Add(DBNull.Value);
            // Both readers rebuild the icon from the bytes, and both return null for DBNull.
            Assert.Equal(SystemIcons.Application.Size, EasyTablesHelper.getIconFromField(t.Rows[0], "ICON").Size);
            Assert.Equal(SystemIcons.Application.Width, EasyTablesHelper.getImageFromIconField(t.Rows[0], "ICON").Width);
            Assert.Null(EasyTablesHelper.getIconFromField(t.Rows[1], "ICON"));
            Assert.Null(EasyTablesHelper.getImageFromIconField(t.Rows[1], "ICON"));
        }

        [Fact]
        public void localisedText()
        {
            // Common's text holds Environment.NewLine between its two sentences.
            Assert.Equal("Error", EasyTablesHelper.lng(EasyTablesHelper.csError));
            Assert.Equal("From", EasyTablesHelper.lng(EasyTablesHelper.csSelectConditionLabelTextFrom));
            Assert.Equal("The data was changed." + Environment.NewLine + "Save the changes?", Template.Common.lng(Template.Common.csMessageDataWasChangedSave));
            // A missing key comes back unchanged from both helpers, and null or empty input gives
            // an empty string.
            Assert.Equal("csNoSuchKey", EasyTablesHelper.lng("csNoSuchKey"));
            Assert.Equal("No such key", Template.Common.lng("No such key"));
            Assert.Equal("", EasyTablesHelper.lng(null));
            Assert.Equal("", Template.Common.lng(""));

            // Every public string field of the two classes that starts with "cs" and does not end
            // in "_" is taken as a key and must have its own text. Fields ending in "_" and fields
            // that are not strings are skipped.
            foreach (Type type in new Type[] { typeof(EasyTablesHelper), typeof(Template.Common) })
                foreach (System.Reflection.FieldInfo f in type.GetFields())
                {
                    string key = f.GetValue(null) as string;
                    if (key != null && key.StartsWith("cs") && !key.EndsWith("_"))
                        Assert.NotEqual(key, EasyTablesHelper.lng(key));
                }
        }
    }
}
