/*
 * Static helpers for a Windows Forms program, with no fields and no shared state. Settings are
 * kept as strings under HKEY_CURRENT_USER, either as single values, flat tables or one dictionary
 * per subkey. The form and grid tuning methods turn window bounds and column layout into string
 * dictionaries through setTuningToDictionary, and read them back through getTuningFromDictionary,
 * so the dictionary can be saved with saveDictionaryToRegister and refilled with
 * loadDictionaryFromRegister before the restore methods run. The other helpers read bound DataRow
 * values from grids, copy selections, keep name/value tables, write a log, walk control trees,
 * load assemblies, clean folders and run an external editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Collections;
using System.Reflection;

namespace Galrivia.EasyTables.Util
{
    /// <summary>
    /// Grouped only for access; every member is static and each call depends only on its arguments
    /// and on the form, registry, file or process it touches.
    /// </summary>
    public class Util
    {



        public static void setHGCursor()
        {
            // Comparing before assigning leaves the cursor alone when the wait cursor is already
            // showing; setDCursor below restores the default one, so the two bracket a slow
            // operation.
            if (Cursor.Current != Cursors.WaitCursor) Cursor.Current = Cursors.WaitCursor;
        }

        public static void setDCursor()
        {
            if (Cursor.Current != Cursors.Default) Cursor.Current = Cursors.Default;
        }



        /// <summary>
        /// Reads one value from a subkey of HKEY_CURRENT_USER, opened read-only, and returns the
        /// object the registry holds, so the caller must cast it to the stored kind.
        /// </summary>
        public static Object loadFromRegister(string theKey, string theName)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(theKey, false))
            {
                // A missing subkey gives null, and so does a missing value name inside an existing
                // subkey, so the caller cannot tell the two cases apart.
                if (k == null) return null;
                try
                {
                    return k.GetValue(theName);
                }
                finally 
                {
                    k.Close();
                }
            }
        }

        /// <summary>
        /// CreateSubKey opens the subkey for writing and creates any missing part of the path, so
        /// the first save also makes the key.
        /// </summary>
        public static void saveToRegister(string theKey, string theName, Object theValue)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(theKey))
            {
                if (k != null)
                {
                    try
                    {
                        // The registry kind is taken from the runtime type of theValue, so a
                        // string and an int stored under the same name end up as different kinds.
                        k.SetValue(theName, theValue);
                        // Flush pushes the change to the hive at once instead of waiting for the
                        // key to be released.
                        k.Flush();
                    }
                    finally
                    {
                        k.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Removes at most one named value from a subkey opened for writing; a missing subkey or
        /// name does nothing.
        /// </summary>
        public static void deleteFromRegister(string theKey, string theName)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(theKey, true))
            {
                if (k != null)
                {
                    try
                    {
                        string[] sNames = k.GetValueNames();
                        foreach (string s in sNames)
                        {
                            // The match ignores case, so a value whose stored name differs only in
                            // case is still deleted, by its stored name.
                            if (s.Equals(theName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                k.DeleteValue(s);
                                k.Flush();
                                // Names are unique within a key under this comparison, so nothing
                                // is left to scan after the first match.
                                break;
                            }
                        }
                    }
                    finally
                    {
                        k.Close();
                    }
                }
            }
        }



        /// <summary>
        /// Returns every value of the subkey as a string keyed by its value name, or null when the
        /// subkey does not exist; an existing key with no values gives an empty table.
        /// </summary>
        public static Hashtable loadHashFromRegister(string theKey)
        {
            RegistryKey k = Registry.CurrentUser.OpenSubKey(theKey, false);
            if (k == null) return null;
            try
            {
                Hashtable h = new Hashtable();
                // Value names within one key are unique, so Add never meets a duplicate here.
                foreach (string s in k.GetValueNames())
                {
                    Object o = k.GetValue(s);
                    if (o != null)
                    {
                        // Each non-null value is cast straight to string, so this reader expects
                        // only string values in the key, the kind saveHashToRegister writes.
                        h.Add(s, (string)o);
                    }
                }
                return h;
            }
            finally
            {
                k.Close();
            }
        }

        /// <summary>
        /// Writes every string-to-string pair of the table as a string value; values already under
        /// the key that are not in the table are left there.
        /// </summary>
        public static void saveHashToRegister(string theKey, Hashtable theHash)
        {
            RegistryKey k = Registry.CurrentUser.CreateSubKey(theKey);
            if (k != null)
            {
                try
                {
                    System.Collections.IDictionaryEnumerator en = theHash.GetEnumerator();
                    while (en.MoveNext())
                    {
                        Object o1 = en.Key;
                        Object o2 = en.Value;
                        // Entries whose key or value is not a string are skipped without notice,
                        // so they are not restored by loadHashFromRegister.
                        if (o1 is string && o2 is string)
                        {
                            k.SetValue((string)en.Key, (string)en.Value);
                        }
                    }
                    k.Flush();
                }
                finally
                {
                    k.Close();
                }
            }
        }



        /// <summary>
        /// Merges the subkey's values into the caller's dictionary instead of replacing it:
        /// registry values overwrite matching keys, and keys the registry lacks keep their current
        /// values.
        /// </summary>
        public static void loadDictionaryFromRegister(string theKey, Dictionary<string, string> theDictionary)
        {
            RegistryKey k = Registry.CurrentUser.OpenSubKey(theKey, true);
            // A missing subkey leaves the dictionary untouched, so defaults put in by the caller
            // beforehand survive a first run.
            if (k != null)
            {
                try
                {
                    foreach (string s in k.GetValueNames())
                    {
                        Object o = k.GetValue(s);
                        if (o != null)
                        {
                            if (theDictionary.ContainsKey(s))
                            {
                                theDictionary[s] = (string)o;
                            }
                            else
                            {
                                theDictionary.Add(s, (string)o);
                            }
                        }
                    }
                }
                finally
                {
                    k.Close();
                }
            }
        }

        /// <summary>
        /// Reads one level of subkeys: each subkey name becomes a key of the table, and that
        /// subkey's values are merged into the Dictionary&lt;string, string&gt; stored under it.
        /// </summary>
        public static void loadDictionaryHashFromRegister(string theKey, Hashtable theDictionaryHash)
        {
            RegistryKey k = Registry.CurrentUser.OpenSubKey(theKey, true);
            if (k != null)
            {
                try
                {
                    foreach (string s in k.GetSubKeyNames())
                    {
                        RegistryKey layoutK = k.OpenSubKey(s);

                        Dictionary<string, string> d = null;
                        // An entry already in the table is reused, so the caller's dictionaries
                        // get registry values merged in and keep their other keys.
                        if (theDictionaryHash.ContainsKey(s))
                        {
                            // If the existing entry is not a Dictionary<string, string>, the as
                            // cast gives null and this subkey is skipped below.
                            d = theDictionaryHash[s] as Dictionary<string, string>;
                        }
                        else
                        {
                            d = new Dictionary<string, string>();
                            // A subkey with no matching entry gets a new, empty dictionary added
                            // to the table before its values are read.
                            theDictionaryHash.Add(s, d);
                        }

                        if (d != null)
                        {
                            try
                            {
                                foreach (string s1 in layoutK.GetValueNames())
                                {
                                    Object o = layoutK.GetValue(s1);
                                    if (o != null)
                                    {
                                        // Values overwrite existing keys and add missing ones, by
                                        // the same rule as loadDictionaryFromRegister.
                                        if (d.ContainsKey(s1))
                                        {
                                            d[s1] = (string)o;
                                        }
                                        else
                                        {
                                            d.Add(s1, (string)o);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                layoutK.Close();
                            }
                        }
                        else
                        {
                            // The skipped subkey is still closed, so each subkey opened in this
                            // loop is released on both branches.
                            layoutK.Close();
                        }
                    }
                }
                finally
                {
                    k.Close();
                }
            }
        }

        /// <summary>
        /// Writes each pair as a string value under the subkey; keys removed from the dictionary
        /// since an earlier save stay in the registry.
        /// </summary>
        public static void saveDictionaryToRegister(string theKey, Dictionary<string, string> theDictionary)
        {
            RegistryKey k = Registry.CurrentUser.CreateSubKey(theKey);
            if (k != null)
            {
                try
                {
                    foreach (KeyValuePair<string, string> pair in theDictionary)
                    {
                        k.SetValue(pair.Key, pair.Value);
                    }
                    k.Flush();
                }
                finally
                {
                    k.Close();
                }
            }
        }



        /// <summary>
        /// Взять размер формы.
        /// </summary>
        /// <param name="theForm">Форма.</param>
        /// <param name="theHash">Ассоциативный массив.</param>
        public static void formSizeToHash(Form theForm, Hashtable theHash)
        {
            // Each bound is stored as its decimal text, the form formSizeFromHash parses back.
            try
            {
                // The indexer adds a key or overwrites one already present, so a second call with
                // the same table saves the new position and size, as the Dictionary version does.
                theHash["Left"] = String.Format("{0}", theForm.Left);
                theHash["Top"] = String.Format("{0}", theForm.Top);

                theHash["Width"] = String.Format("{0}", theForm.Width);
                theHash["Height"] = String.Format("{0}", theForm.Height);
            }
            catch { }
        }

        /// <summary>
        /// Установить размеры формы.
        /// </summary>
        /// <param name="theForm">Форма.</param>
        /// <param name="theHash">Ассоциативный массив.</param>
        public static void formSizeFromHash(Form theForm, Hashtable theHash)
        {
            try
            {
                // The location is set first and by itself, so a fixed-border form still gets its
                // position even though its size is not restored.
                theForm.Location = new Point(Int32.Parse((string)theHash["Left"]), Int32.Parse((string)theHash["Top"]));
                // Only forms the user can resize get a size back; the four fixed border styles
                // keep their designed size.
                if (
                    (theForm.FormBorderStyle != FormBorderStyle.Fixed3D) &&
                    (theForm.FormBorderStyle != FormBorderStyle.FixedDialog) &&
                    (theForm.FormBorderStyle != FormBorderStyle.FixedSingle) &&
                    (theForm.FormBorderStyle != FormBorderStyle.FixedToolWindow)
                )
                {
                    // A missing key gives a null string, Int32.Parse throws and the catch below
                    // ends the restore quietly; unlike the Dictionary version, no range check is
                    // made on these values.
                    theForm.Width = Int32.Parse((string)theHash["Width"]);
                    theForm.Height = Int32.Parse((string)theHash["Height"]);
                }
            }
            catch { }
        }

        /// <summary>
        /// Взять размер формы.
        /// </summary>
        /// <param name="theForm">Форма.</param>
        /// <param name="theDictionary">Ассоциативный массив.</param>
        public static void formSizeToDictionary(Form theForm, Dictionary<string, string> theDictionary)
        {
            // Writes the same four keys as formSizeToHash, but into a generic dictionary, updating
            // keys already present.
            try
            {
                string s = "";
                
                s = String.Format("{0}", theForm.Left);
                if (theDictionary.ContainsKey("Left"))
                {
                    theDictionary["Left"] = s;
                }
                else
                {
                    theDictionary.Add("Left", s);
                }

                s = String.Format("{0}", theForm.Top);
                if (theDictionary.ContainsKey("Top"))
                {
                    theDictionary["Top"] = s;
                }
                else
                {
                    theDictionary.Add("Top", s);
                }

                s = String.Format("{0}", theForm.Width);
                if (theDictionary.ContainsKey("Width"))
                {
                    theDictionary["Width"] = s;
                }
                else
                {
                    theDictionary.Add("Width", s);
                }
                
                s = String.Format("{0}", theForm.Height);
                if (theDictionary.ContainsKey("Height"))
                {
                    theDictionary["Height"] = s;
                }
                else
                {
                    theDictionary.Add("Height", s);
                }
            }
            catch { }
        }

        /// <summary>
        /// Установить размеры формы.
        /// </summary>
        /// <param name="theForm">Форма.</param>
        /// <param name="theDictionary">Ассоциативный массив.</param>
        public static void formSizeFromDictionary(Form theForm, Dictionary<string, string> theDictionary)
        {
            try
            {
                // Saved values are checked only against the primary screen's bounds, not against
                // the screen the form was on.
                Rectangle rect = Screen.PrimaryScreen.Bounds;

                // Fixed-border forms skip the size step and keep their designed size; the position
                // step below still runs for them.
                if (
                    (theForm.FormBorderStyle != FormBorderStyle.Fixed3D) &&
                    (theForm.FormBorderStyle != FormBorderStyle.FixedDialog) &&
                    (theForm.FormBorderStyle != FormBorderStyle.FixedSingle) &&
                    (theForm.FormBorderStyle != FormBorderStyle.FixedToolWindow)
                )
                {
                    // A missing key throws KeyNotFoundException, which the catch at the end
                    // swallows; because size comes before position, a missing Width also leaves
                    // the location unrestored.
                    int w = Int32.Parse(theDictionary["Width"]);
                    int h = Int32.Parse(theDictionary["Height"]);
                    // A size wider than the screen or under 40 pixels falls back to a third of the
                    // screen; for example, on a 1920 by 1080 screen a saved width of 5000 or 30
                    // becomes 640.
                    if (w > rect.Width || w < 40) w = rect.Width / 3;
                    if (h > rect.Height || h < 40) h = rect.Height / 3;
                    theForm.Width = w;
                    theForm.Height = h;
                }

                int x = Int32.Parse(theDictionary["Left"]);
                int y = Int32.Parse(theDictionary["Top"]);
                // Negative positions down to minus the screen size are kept, so a form slightly
                // off the left or top edge stays there; beyond that range it is centred, for
                // example x = 2500 on a 1920 wide screen with a 640 wide form gives (1920 - 640) /
                // 2 = 640.
                if (x > rect.Width || x < -rect.Width) x = (rect.Width - theForm.Width) / 2;
                if (y > rect.Height || y < -rect.Height) y = (rect.Height - theForm.Height) / 2;
                // The centring uses the width and height just applied above, which is why the size
                // is restored before the location.
                theForm.Location = new Point(x, y);
            }
            catch { }
        }



        /// <summary>
        /// Взять настройки грида в ассоциативный массив.
        /// </summary>
        /// <param name="theGrid">Грид.</param>
        /// <param name="theDictionary">Ассоциативный массив.</param>
        public static void gridTuningToDictionary(DataGridView theGrid, Dictionary<string, string> theDictionary)
        {
            // Keys are prefixed with the grid's Name, so several grids can share one dictionary as
            // long as their names differ.
            try
            {
                for (int i = 0; i < theGrid.ColumnCount; i++)
                {
                    // Width and display order are saved per column index, for example
                    // grid1_Column_2 and grid1_ColumnOrder_2; restoring matches by index, so the
                    // columns must be in the same order when the values are applied.
                    setTuningToDictionary(theDictionary, theGrid.Name + "_Column_" + i.ToString(), theGrid.Columns[i].Width.ToString());
                    setTuningToDictionary(theDictionary, theGrid.Name + "_ColumnOrder_" + i.ToString(), theGrid.Columns[i].DisplayIndex.ToString());
                }

                // When the grid is not sorted, nothing is written, so sort keys from an earlier
                // save stay as they were in the dictionary.
                if (theGrid.SortedColumn != null)
                {
                    int i = theGrid.SortedColumn.Index;
                    setTuningToDictionary(theDictionary, String.Format("{0}_SortedColumn", theGrid.Name), i.ToString());

                    // The order is stored as 0 for ascending and 1 for descending; any other
                    // SortOrder is stored as -1.
                    i = -1;
                    if (theGrid.SortOrder == SortOrder.Ascending) i = 0;
                    if (theGrid.SortOrder == SortOrder.Descending) i = 1;
                    setTuningToDictionary(theDictionary, String.Format("{0}_SortOrder", theGrid.Name), i.ToString());
                }
            }
            catch { }
        }

        /// <summary>
        /// Установить настройки грида из ассоциативного массива.
        /// </summary>
        /// <param name="theGrid">Грид.</param>
        /// <param name="theDictionary">Ассоциативный массив.</param>
        public static void gridTuningFromDictionary(DataGridView theGrid, Dictionary<string, string> theDictionary)
        {
            try
            {
                // Each saved width and display index is applied in column-index order; indexes
                // without a saved key keep their current values.
                for (int i = 0; i < theGrid.ColumnCount; i++)
                {
                    string s = theGrid.Name + "_Column_" + i.ToString();
                    if (theDictionary.ContainsKey(s))
                    {
                        theGrid.Columns[i].Width = Int32.Parse(theDictionary[s]);
                    }

                    s = theGrid.Name + "_ColumnOrder_" + i.ToString();
                    if (theDictionary.ContainsKey(s))
                    {
                        // Setting a DisplayIndex moves the other columns around it, so the final
                        // order results from applying the saved indexes one by one in this loop.
                        theGrid.Columns[i].DisplayIndex = Int32.Parse(theDictionary[s]);
                    }
                }

                // A missing sort key comes back as an empty string, which leaves the grid's
                // current sort as it is.
                string sc = getTuningFromDictionary(theDictionary, String.Format("{0}_SortedColumn", theGrid.Name));
                if (!String.IsNullOrEmpty(sc))
                {
                    int n = Int32.Parse(sc);
                    // A saved index outside the present columns is ignored, so a grid that has
                    // lost columns since the save is not sorted.
                    if (n >= 0 && n < theGrid.Columns.Count)
                    {
                        // A missing SortOrder key gives an empty string, Int32.Parse throws and
                        // the catch ends the method without sorting.
                        int so = Int32.Parse(getTuningFromDictionary(theDictionary, String.Format("{0}_SortOrder", theGrid.Name)));
                        ListSortDirection dir = ListSortDirection.Ascending;
                        // Only 1 means descending; 0 and the -1 written for other orders both
                        // restore as ascending.
                        if (so == 1) dir = ListSortDirection.Descending;

                        // SortOrder and ListSortDirection share the names Ascending and
                        // Descending, so comparing their text tells whether the grid is already
                        // sorted the saved way; the sort is skipped only then and only when the
                        // grid has between 2 and 999 rows.
                        if (!(theGrid.RowCount > 1 && theGrid.RowCount < 1000 && theGrid.SortedColumn != null &&
                            theGrid.SortedColumn.Index == n && theGrid.SortOrder.ToString() == dir.ToString()))
                        {
                            theGrid.Sort(theGrid.Columns[n], dir);
                        }
                    }
                }
            }
            catch { }
        }



        /// <summary>
        /// Adds or overwrites one setting; a null or empty key is ignored, so nothing is stored for
        /// it.
        /// </summary>
        public static void setTuningToDictionary(Dictionary<string, string> theDictionary, string theTuningKey, string theTuningValue)
        {
            if (!String.IsNullOrEmpty(theTuningKey))
            {
                if (theDictionary.ContainsKey(theTuningKey))
                {
                    theDictionary[theTuningKey] = theTuningValue;
                }
                else
                {
                    theDictionary.Add(theTuningKey, theTuningValue);
                }
            }
        }

        /// <summary>
        /// A missing key and a key holding an empty string both return String.Empty, so callers
        /// cannot tell them apart.
        /// </summary>
        public static string getTuningFromDictionary(Dictionary<string, string> theDictionary, string theTuningKey)
        {
            if (!String.IsNullOrEmpty(theTuningKey) && theDictionary.ContainsKey(theTuningKey))
            {
                return theDictionary[theTuningKey];
            }
            return String.Empty;
        }

        /// <summary>
        /// Stores the value as bool.ToString gives it, True or False, the text bool.Parse reads
        /// back below.
        /// </summary>
        public static void setTuningToDictionary(Dictionary<string, string> theDictionary, string theTuningKey, bool theTuningValue)
        {
            setTuningToDictionary(theDictionary, theTuningKey, theTuningValue.ToString());
        }

        /// <summary>
        /// Falls back to the default only when the key is missing or empty; any other text that is
        /// not a boolean makes bool.Parse throw to the caller.
        /// </summary>
        public static bool getTuningFromDictionary(Dictionary<string, string> theDictionary, string theTuningKey, bool theDefaultValue)
        {
            string s = getTuningFromDictionary(theDictionary, theTuningKey);
            if (!String.IsNullOrEmpty(s))
            {
                return bool.Parse(s);
            }
            return theDefaultValue;
        }

        /// <summary>
        /// Stores the integer as its text in the current culture, which int.TryParse below reads
        /// back.
        /// </summary>
        public static void setTuningToDictionary(Dictionary<string, string> theDictionary, string theTuningKey, int theTuningValue)
        {
            setTuningToDictionary(theDictionary, theTuningKey, theTuningValue.ToString());
        }

        /// <summary>
        /// Unlike the bool reader, text that is not an integer falls back to the default instead of
        /// throwing.
        /// </summary>
        public static int getTuningFromDictionary(Dictionary<string, string> theDictionary, string theTuningKey, int theDefaultValue)
        {
            string s = getTuningFromDictionary(theDictionary, theTuningKey);
            if (!String.IsNullOrEmpty(s))
            {
                int i = 0;
                if (int.TryParse(s, out i))
                {
                    return i;
                }
                return theDefaultValue;
            }
            return theDefaultValue;
        }



        /// <summary>
        /// Reads the colour as hexadecimal ARGB text with surrounding blanks trimmed; any text that
        /// does not parse gives black.
        /// </summary>
        public static Color getColorFromArgb(string theArgb)
        {
            try
            {
                // AllowHexSpecifier takes the digits as raw bits, so 'ff0000ff' becomes a negative
                // int whose top byte is alpha 255, and Color.FromArgb turns it into opaque blue.
                return Color.FromArgb(Int32.Parse(theArgb.Trim(), System.Globalization.NumberStyles.AllowHexSpecifier));
            }
            catch { }

            return Color.Black;
        }

        public static string getArgbFromColor(Color theValue)
        {
            // Writes the ARGB bits as lowercase hex without a prefix or padding, for example
            // 'ffff0000' for opaque red, which getColorFromArgb reads back.
            return String.Format("{0:x}", theValue.ToArgb());
        }



        /// <summary>
        /// A database null gives the default; any other value is cast to string, so the column must
        /// hold strings.
        /// </summary>
        public static string getStringFromRow(DataRow theRow, string theColumnName, string theDefault)
        {
            if (theRow.IsNull(theRow.Table.Columns[theColumnName])) return theDefault;
            return (string)theRow[theColumnName];
        }

        public static string getStringFromRow(DataRow theRow, string theColumnName)
        {
            return getStringFromRow(theRow, theColumnName, "");
        }

        /// <summary>
        /// Same rule as the string reader: null gives the default, and any other value is unboxed
        /// as double, so the column must be typed double.
        /// </summary>
        public static double getDoubleFromRow(DataRow theRow, string theColumnName, double theDefault)
        {
            if (theRow.IsNull(theRow.Table.Columns[theColumnName])) return theDefault;
            return (double)theRow[theColumnName];
        }

        public static double getDoubleFromRow(DataRow theRow, string theColumnName)
        {
            return getDoubleFromRow(theRow, theColumnName, 0.0);
        }



        /// <summary>
        /// A null row counts as unchanged.
        /// </summary>
        public static bool isRowChanged(DataRow theRow)
        {
            if (theRow == null) return false;

            // A row counts as changed when it has a proposed version (edit in progress) or is not
            // unchanged: added, modified (edit ended) or deleted, and not yet accepted.
            return (theRow.HasVersion(DataRowVersion.Proposed) || theRow.RowState != DataRowState.Unchanged);
        }

        /// <summary>
        /// Stops at the first changed row; an empty collection gives false.
        /// </summary>
        public static bool isRowsChanged(DataRowCollection theRows)
        {
            foreach (DataRow r in theRows)
            {
                if (isRowChanged(r))
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Works only when the grid is bound through a BindingSource whose current item is a
        /// DataRowView; any other binding, no current item, or a database null in the field gives
        /// null.
        /// </summary>
        public static Object getCurrentFieldValue(DataGridView theDataGridView, string theFieldName)
        {
            BindingSource bs = theDataGridView.DataSource as BindingSource;
            if (bs != null)
            {
                DataRowView rv = bs.Current as DataRowView;
                if ((rv != null) && (!rv.Row.IsNull(theFieldName)))
                {
                    return rv.Row[theFieldName];
                }
            }
            return null;
        }

        /// <summary>
        /// The return type is Object, but the result is always a string: empty for a null value,
        /// otherwise the value's ToString.
        /// </summary>
        public static Object getCurrentFieldValueAsString(DataGridView theDataGridView, string theFieldName)
        {
            Object o = getCurrentFieldValue(theDataGridView, theFieldName);
            if (o == null)
            {
                return "";
            }
            return o.ToString();
        }

        /// <summary>
        /// Взять текущее значение идентификатора из грида.
        /// </summary>
        /// <param name="theDataGridView">Грид.</param>
        /// <param name="theIdFieldName">Имя идентификатора.</param>
        /// <returns>Текущее значение.</returns>
        public static Object getCurrentId(DataGridView theDataGridView, string theIdFieldName)
        {
            return getCurrentFieldValue(theDataGridView, theIdFieldName);
        }

        /// <summary>
        /// Взять список идентификаторов для выделенных строк.
        /// </summary>
        /// <param name="theDataGridView">Грид</param>
        /// <param name="theIdFieldName">Имя идентификатора</param>
        /// <returns>Список идентификаторов.</returns>
        public static ArrayList getSelectedIds(DataGridView theDataGridView, string theIdFieldName)
        {
            // The list keeps the order of the grid's SelectedRows collection, not the order the
            // rows are shown in.
            ArrayList idList = new ArrayList();
            DataGridViewSelectedRowCollection selectedRows = theDataGridView.SelectedRows;
            // With no whole rows selected, the current row's id is used instead, so the list has
            // one item, which may be null when no current row can be found.
            if (selectedRows.Count == 0)
            {
                idList.Add(getCurrentId(theDataGridView, theIdFieldName));
            }
            else
            {
                foreach (DataGridViewRow r in selectedRows)
                {
                    // Rows not backed by a DataRowView are skipped, so the list can be shorter
                    // than the selection.
                    DataRowView rv = r.DataBoundItem as DataRowView;
                    if (rv != null)
                    {
                        idList.Add(rv[theIdFieldName]);
                    }
                }
            }
            return idList;
        }

        /// <summary>
        /// Same choice of rows as getSelectedIds, but returns the underlying DataRow objects.
        /// </summary>
        public static DataRow[] getSelectedRows(DataGridView theDataGridView)
        {
            ArrayList rowList = new ArrayList();
            DataGridViewSelectedRowCollection selectedRows = theDataGridView.SelectedRows;
            if (selectedRows.Count == 0)
            {
                BindingSource bs = theDataGridView.DataSource as BindingSource;
                if (bs != null)
                {
                    DataRowView rv = bs.Current as DataRowView;
                    if (rv != null)
                    {
                        rowList.Add(rv.Row);
                    }
                }
            }
            else
            {
                foreach (DataGridViewRow r in selectedRows)
                {
                    DataRowView rv = r.DataBoundItem as DataRowView;
                    if (rv != null)
                    {
                        rowList.Add(rv.Row);
                    }
                }
            }
            // Returns null rather than an empty array when no row was found, so callers must check
            // for null.
            if (rowList.Count == 0)
            {
                return null;
            }
            return (DataRow[])rowList.ToArray(typeof(DataRow));
        }



        public static void setColumnsVisible(DataGridView theDataGridView, string[] theColumnNames, bool theVisible)
        {
            DataGridViewColumn c = null;
            foreach (string s in theColumnNames)
            {
                // Names with no matching column are skipped, so the list may include columns that
                // only some grids have.
                c = theDataGridView.Columns[s];
                if (c != null)
                {
                    c.Visible = theVisible;
                }
            }
        }



        /// <summary>
        /// Moves the current cell to the row whose id cell text equals theId, keeping the current
        /// column unless theCurrentColumnIndex is zero or more.
        /// </summary>
        public static void gotoIdInDataGridView(DataGridView theDataGridView, string theIdFieldName, Object theId, int theCurrentColumnIndex)
        {
            if (theId == null) return;
            // Without a current cell there is no column to keep, so the method does nothing.
            if (theDataGridView.CurrentCell == null) return;

            // Only string ids are looked up; an id of any other type leaves the current cell where
            // it is.
            if (theId is string)
            {
                string s = (string)theId;
                if (String.IsNullOrEmpty(s)) return;

                for (int i = 0; i < theDataGridView.Rows.Count; i++)
                {
                    // The match compares the cell value's text with the id exactly, so an int id 7
                    // matches the string '7'.
                    if ((theDataGridView.Rows[i].Cells[theIdFieldName].Value != null) && (theDataGridView.Rows[i].Cells[theIdFieldName].Value.ToString() == s))
                    {
                        int ci = theDataGridView.CurrentCell.ColumnIndex;
                        if (theCurrentColumnIndex >= 0) ci = theCurrentColumnIndex;
                        // The loop goes on after a match, so when several rows hold the same id
                        // the current cell ends on the last of them.
                        theDataGridView.CurrentCell = theDataGridView.Rows[i].Cells[ci];
                    }
                }
            }
        }



        /// <summary>
        /// Builds tab-separated text from the selected cells, one line per grid row that has a
        /// selected cell.
        /// </summary>
        public static void copyToClipboard(DataGridView theGrid)
        {
            if (theGrid == null) return;

            DataGridViewSelectedCellCollection sc = theGrid.SelectedCells;
            if (sc.Count > 0)
            {
                string t = "";
                int lastRow = -1;

                // Cells are visited by row and then by column index, so the text follows the
                // columns' index order, not their DisplayIndex on screen.
                for (int r = 0; r < theGrid.RowCount; r++)
                {
                    for (int c = 0; c < theGrid.ColumnCount; c++)
                    {
                        if (sc.Contains(theGrid.Rows[r].Cells[c]))
                        {
                            // A line break goes in only when the row changes, so each line except
                            // the last ends with the tab of its last cell; for cells a, b in row 0
                            // and c in row 1 the text is 'a', tab, 'b', tab, line break, 'c'.
                            if ((lastRow >= 0) && (r != lastRow))
                            {
                                t += Environment.NewLine;
                            }
                            lastRow = r;

                            DataGridViewCell cell = theGrid.Rows[r].Cells[c];
                            // Null, database-null and hidden cells add no text but still get their
                            // tab, so the columns stay lined up.
                            if ((cell.Value != null) && (cell.Value != DBNull.Value) && (cell.Visible))
                            {
                                // Decimal cells give their raw value text instead of the formatted
                                // one, so a display format such as a currency sign is not copied.
                                if (cell.ValueType == typeof(decimal))
                                {
                                    t += cell.Value.ToString();
                                }
                                else
                                {
                                    t += cell.FormattedValue.ToString();
                                }
                            }
                            t += "\t";
                        }
                    }
                }

                if (!String.IsNullOrEmpty(t))
                {
                    // Only the final tab is removed, so empty cells at the start of the first row
                    // or the end of the last row keep their places.
                    Clipboard.SetText(t.Substring(0, t.Length - 1));
                }
            }
        }



        /// <summary>
        /// Both columns are created without a type, so they hold strings;
        /// saveNameAndValueToPropertyTable and loadPropertyForName expect exactly this shape.
        /// </summary>
        public static DataTable createParamsTable(string theTableName)
        {
            DataTable rValue = new DataTable(theTableName);
            rValue.Columns.Add(new DataColumn("NAME"));
            rValue.Columns.Add(new DataColumn("VALUE"));
            return rValue;
        }

        public static void saveNameAndValueToPropertyTable(DataTable theDataTable, string theName, string theValue)
        {
            // A new view sorted on NAME is built on each call so Find can look the name up by sort
            // key.
            DataView dv = new DataView(theDataTable);
            dv.Sort = "NAME";

            DataRow r;
            // Find uses the table's own string comparison, which is not case-sensitive unless the
            // table's CaseSensitive is set.
            int i = dv.Find(theName);
            if (i < 0)
            {
                r = theDataTable.NewRow();
                r["NAME"] = theName;
                r["VALUE"] = theValue;
                theDataTable.Rows.Add(r);
            }
            else
            {
                // An existing row is changed in place, so each name keeps one row and saving twice
                // only updates VALUE.
                r = dv[i].Row;
                r["NAME"] = theName;
                r["VALUE"] = theValue;
            }
            // EndEdit ends the edit opened on the row so the new value is no longer only proposed.
            r.EndEdit();
        }

        /// <summary>
        /// Returns the VALUE of the first row whose trimmed NAME equals theName, or String.Empty
        /// when none does.
        /// </summary>
        public static string loadPropertyForName(DataTable theDataTable, string theName)
        {
            foreach (DataRow r in theDataTable.Rows)
            {
                // Both cells are cast to string, so the table is expected to hold text in every
                // NAME and VALUE cell.
                string s = ((string)r["NAME"]).Trim();
                string sv = ((string)r["VALUE"]).Trim();
                // Unlike the Find used when saving, this comparison is exact and case-sensitive,
                // and theName itself is not trimmed.
                if (s.Equals(theName))
                {
                    return sv;
                }
            }
            return String.Empty;
        }



        /// <summary>
        /// Parses text of the form 'a=1,b=2' into a dictionary; null or empty text gives null, not
        /// an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> getDictionaryFromParamsAsTStringsCommaText(string theCommaText)
        {
            if (String.IsNullOrEmpty(theCommaText)) return null;

            Dictionary<string, string> r = new Dictionary<string, string>();

            // Every double quote is removed before splitting, so a comma inside quotes still
            // splits: '"x=1,2"' gives x = 1, and the '2' is dropped for having no '='.
            string s = theCommaText.Replace("\"", "");
            string[] sa = s.Split(new char[]{','});
            foreach (string st in sa)
            {
                string ss = st.Trim();
                // Only the first two parts are used, so 'k=a=b' stores k = a; the key is not
                // trimmed again, so 'a =1' gives the key 'a ' with the space.
                string[] a = ss.Split(new char[]{'='});
                // Items without '=' are skipped, and a later item with the same key overwrites an
                // earlier one.
                if (a.Length > 1)
                {
                    if (r.ContainsKey(a[0]))
                    {
                        r[a[0]] = a[1];
                    }
                    else
                    {
                        r.Add(a[0], a[1]);
                    }
                }
            }

            return r;
        }



        /// <summary>
        /// Appends one line to the file, creating it when missing: the current local time in the
        /// current culture's format, a tab, then the message.
        /// </summary>
        public static void toLog(string theMessage, string theFileName)
        {
            using (StreamWriter sw = new StreamWriter(theFileName, true))
            {
                sw.WriteLine(DateTime.Now + "\t" + theMessage);
                sw.Close();
            }
        }

        public static void toLog(string theMessage)
        {
            // The default log sits beside the executable with its extension changed to .log.
            string p = System.IO.Path.ChangeExtension(Application.ExecutablePath, "log");
            toLog(theMessage, p);
        }

        /// <summary>
        /// Returns all lines of the file in order; a missing file makes the StreamReader
        /// constructor throw.
        /// </summary>
        public static string[] getLog(string theFileName)
        {
            using (StreamReader sr = new StreamReader(theFileName))
            {
                ArrayList l = new ArrayList();

                // Peek gives -1 at the end of the stream, so this reads until no characters are
                // left.
                while (sr.Peek() >= 0)
                {
                    l.Add(sr.ReadLine());
                }

                sr.Close();

                return (string[])l.ToArray(typeof(string));
            }
        }

        public static string[] getLog()
        {
            string p = System.IO.Path.ChangeExtension(Application.ExecutablePath, "log");
            return getLog(p);
        }



        /// <summary>
        /// Прошел по всем контролам фрэйма, установил их статус "только для чтения"
        /// </summary>
        /// <param name="theControl">Контрол.</param>
        /// <param name="theReadOnly">Признак того, только ли для чтения он.</param>
        public static void setControlsReadOnly(Control theControl, bool theReadOnly)
        {
            // Only direct children are checked here; the recursive call at the end of the loop
            // reaches deeper ones.
            foreach (Control con in theControl.Controls)
            {
                //  enables
                if (con is Button)
                {
                    // Buttons, navigators, date pickers and choice controls have no ReadOnly
                    // property in this scheme, so they are disabled instead.
                    con.Enabled = !theReadOnly;
                }
                else
                if (con is BindingNavigator)
                {
                    con.Enabled = !theReadOnly;
                }
                else
                //  ReadOnly
                if (con is TextBox)
                {
                    ((TextBox)con).ReadOnly = theReadOnly;
                }
                else
                if (con is MaskedTextBox)
                {
                    ((MaskedTextBox)con).ReadOnly = theReadOnly;
                }
                else
                if (con is RichTextBox)
                {
                    ((RichTextBox)con).ReadOnly = theReadOnly;
                }
                else
                if (con is NumericUpDown)
                {
                    ((NumericUpDown)con).ReadOnly = theReadOnly;
                }
                else
                if (con is DateTimePicker)
                {
                    con.Enabled = !theReadOnly;
                }
                else
                if (con is DataGridView)
                {
                    ((DataGridView)con).ReadOnly = theReadOnly;
                }
                else
                // enabled
                if (con is CheckBox)
                {
                    con.Enabled = !theReadOnly;
                }
                else
                if (con is RadioButton)
                {
                    con.Enabled = !theReadOnly;
                }
                else
                if (con is CheckedListBox)
                {
                    con.Enabled = !theReadOnly;
                }
                else
                if (con is ComboBox)
                {
                    con.Enabled = !theReadOnly;
                }
                else
                if (con is ListBox)
                {
                    con.Enabled = !theReadOnly;
                }

                // Every control with children is walked, whether or not it matched a type above,
                // so controls inside panels and group boxes are reached too.
                if (con.HasChildren)
                {
                    setControlsReadOnly(con, theReadOnly);
                }
            }
        }



        /// <summary>
        /// Depth-first search that checks the parent itself before its children; names compare
        /// ignoring case, and the first match in Controls order wins.
        /// </summary>
        public static Control getControlByName(Control theParentControl, string theName)
        {
            if (theParentControl != null)
            {
                if (theParentControl.Name.Equals(theName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return theParentControl;
                }

                foreach (Control con in theParentControl.Controls)
                {
                    Control c = getControlByName(con, theName);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Clears text boxes and unchecks date pickers throughout the tree; other controls,
        /// including combo boxes and check boxes, keep their values.
        /// </summary>
        public static void clearAllControls(Control theParentControl)
        {
            if (theParentControl != null)
            {
                if (theParentControl is TextBox)
                {
                    ((TextBox)theParentControl).Clear();
                }

                if (theParentControl is DateTimePicker)
                {
                    ((DateTimePicker)theParentControl).Checked = false;
                }

                if (theParentControl.HasChildren)
                {
                    foreach (Control con in theParentControl.Controls)
                    {
                        clearAllControls(con);
                    }
                }
            }
        }



        /// <summary>
        /// Compares only simple assembly names, ignoring version and culture, against every
        /// assembly already in the current domain.
        /// </summary>
        private static bool isAssemblyLoaded(string theName)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.GetName().Name.Equals(theName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads an assembly by name and then, recursively, the assemblies it references.
        /// </summary>
        public static void loadAssembly(string theName)
        {
            // Stopping at an already loaded name also ends the recursion when two assemblies
            // reference each other.
            if (isAssemblyLoaded(theName)) return;

            Assembly a = Assembly.Load(theName);
            foreach (AssemblyName an in a.GetReferencedAssemblies())
            {
                // References whose full name contains 'System' or 'Microsoft' anywhere, matched by
                // case, are not followed.
                if (!an.FullName.Contains("System") && !an.FullName.Contains("Microsoft"))
                {
                    loadAssembly(an.Name);
                }
            }
        }



        /// <summary>
        /// Deletes files created strictly before theValue in the folder and all its subfolders;
        /// files created at or after it are kept.
        /// </summary>
        public static void deleteFilesFormFolderWithCreatingDateTimeLessThenValue(string theFolderName, DateTime theValue, bool theDeleteFolders)
        {
            DirectoryInfo di = new DirectoryInfo(theFolderName);
            if (!di.Exists) return;

            // Subfolders are handled first, so when theDeleteFolders is set they can be emptied
            // and removed before this folder's own check runs.
            FileSystemInfo[] fsis = di.GetFileSystemInfos();
            if (fsis == null) return;

            foreach (FileSystemInfo fsi in fsis)
            {
                if (fsi is DirectoryInfo)
                {
                    deleteFilesFormFolderWithCreatingDateTimeLessThenValue(fsi.FullName, theValue, theDeleteFolders);
                }
                if (fsi is FileInfo)
                {
                    if (fsi.CreationTime < theValue)
                    {
                        // A file that cannot be deleted is skipped and the walk goes on.
                        try
                        {
                            fsi.Delete();
                        }
                        catch { }
                    }
                }
            }

            // The folder, including the top one passed in, is removed only when it is older than
            // theValue and empty after the files have been cleared.
            if (theDeleteFolders && (di.CreationTime < theValue))
            {
                // The listing is read again because deletions above may have emptied the folder.
                fsis = di.GetFileSystemInfos();
                if ((fsis != null) && (fsis.Length == 0))
                {
                    try
                    {
                        di.Delete();
                    }
                    catch { }
                }
            }
        }



        /// <summary>
        /// Finds the drive by the first letter of the path and reports whether it is removable; an
        /// empty path or one matching no drive gives false.
        /// </summary>
        public static bool isDriveRemovable(string thePath)
        {
            if (!String.IsNullOrEmpty(thePath))
            {
                string p = thePath;
                // A one-character path such as 'E' is used as is; longer relative paths are first
                // made absolute against the current directory.
                if (p.Length > 1)
                {
                    p = Path.GetFullPath(p);
                }
                // A network path starting with a backslash matches no drive name, so it gives
                // false.
                char pc = p.ToUpper()[0];

                DriveInfo[] dis = DriveInfo.GetDrives();
                foreach (DriveInfo di in dis)
                {
                    if (pc.Equals(di.Name.ToUpper()[0]))
                    {
                        return (di.DriveType == DriveType.Removable);
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Вычисляет размер файла.
        /// </summary>
        /// <param name="theFileName">Имя файла.</param>
        /// <returns>Размер файла.</returns>
        public static long getFileSize(string theFileName)
        {
            // FileInfo.Length throws when the file does not exist, so callers get an exception
            // rather than zero.
            FileInfo fi = new FileInfo(theFileName);
            return fi.Length;
        }



        /// <summary>
        /// Запустить указанный процесс.
        /// </summary>
        /// <param name="theProcessName">Имя процесса.</param>
        public static void runProcess(string theProcessName)
        {
          // Process.Start(string) starts the program or opens the file named by the string.
          Process.Start(theProcessName);
        }

        /// <summary>
        /// Редактирует строку внешним редактором. Создает временный файл, запускает уканные приложения. При этом можно вернуть для строки результат работы внешнего редактора.
        /// </summary>
        /// <param name="theValue">Строка.</param>
        /// <param name="theReturnResult">True - возвращает результат работы приложения, false - нет</param>
        public static string editInExternalEditor(string theEditorFileName, string theValue, bool theReturnResult)
        {
            // The text is handed over through a new temporary file whose path is passed to the
            // editor.
            string tFile = System.IO.Path.GetTempFileName();

            using (System.IO.StreamWriter sw = System.IO.File.CreateText(tFile))
            {
                sw.Write(theValue);
                sw.Flush();
                sw.Close();
            }
            Process p = new Process();
            p.StartInfo.FileName = theEditorFileName;
            // The path is quoted so that a temp folder path containing spaces reaches the editor
            // as one argument.
            p.StartInfo.Arguments = "\"" + tFile + "\"";
            p.Start();
            // WaitForInputIdle waits until the started program is ready for input before this
            // method goes on.
            p.WaitForInputIdle();
            // Only in this mode does the method block until the editor exits and then read back
            // the file.
            if (theReturnResult)
            {
                p.WaitForExit();
                // If the editor removed the file, the original text is returned unchanged.
                if (System.IO.File.Exists(tFile))
                {
                    string rc = theValue;
                    using (StreamReader s = new StreamReader(tFile))
                    {
                        rc = s.ReadToEnd();
                        s.Close();
                    }
                    // The temp file is deleted once its content has been read.
                    System.IO.File.Delete(tFile);
                    return rc;
                }
                else
                {
                    return theValue;
                }
            }
            // Without theReturnResult the method returns an empty string rather than the edited
            // text.
            return string.Empty;
        }



        /// <summary>
        /// Разбивает строку на подстроки по разделителю.
        /// </summary>
        /// <param name="theString">Разбиваемая строка.</param>
        /// <param name="theSplitter">Разделитель.</param>
        /// <returns>Подстроки.</returns>
        public static List<string> stringSplit(string theString, string theSplitter)
        {
            // Splits on a whole separator string, not on single characters, and keeps empty items
            // between separators.
            List<string> l = new List<string>();

            int p = theString.IndexOf(theSplitter, 0);
            // With no separator in the string the whole string is the only item, so an empty input
            // gives one empty item.
            if (p < 0)
            {
                l.Add(theString);

            }
            else
            {
                int pl = 0;
                // Runs while a next separator is found; a separator at position 0 gives an empty
                // first item, so "|a|b" split on "|" yields "", a, b.
                while (p >= 0)
                {
                    l.Add(theString.Substring(pl, p - pl));

                    // The next search starts after the whole separator, so a two-character
                    // separator such as ', ' is skipped in one step.
                    pl = p + theSplitter.Length;
                    p = theString.IndexOf(theSplitter, pl);
                    // Two separators back to back give an empty item; when none is found, the
                    // tail after pl is added if it is non-empty and the split ends. Example:
                    // "a,b,c" on "," gives a, b, c; "a,,b" gives a, "", b.
                    if (p < 0)
                    {
                        // A trailing separator adds no empty last item, so 'a,b,' split on ','
                        // gives a and b only.
                        if (theString.Length > pl)
                        {
                            l.Add(theString.Substring(pl, theString.Length - pl));
                        }
                        break;
                    }
                }
            }

            return l;
        }



    }
}
