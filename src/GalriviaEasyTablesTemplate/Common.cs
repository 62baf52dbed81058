/*
 * Shared helpers for the template forms: lng turns a text into a localized string, and the
 * dictionary helpers store and read record ids under InOutParams keys. An id is read from
 * InOutParams.Id, which holds either a single value or an ArrayList whose first item is used.
 * Lists of ids are built from the rows of a BindingSource and written under InOutParams.Ids.
 * Numeric ids arrive as decimal or int and are converted, and ciNewId or csNewId is returned when
 * no id of a known type is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Galrivia.EasyTables.Template
{

    /// <summary>
    /// Inherited = true lets subclasses of a marked class carry the attribute too, and both fields
    /// default to empty strings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TuningAttribute : Attribute
    {
        public string RegistryRootKey = "";
        public string FileName = "";
    }

    public static class Common
    {

        /// <summary>
        /// The key for ResourceLng is the text with spaces turned into underscores, looked up for
        /// ResourceLng.Culture, so "Save changes" is looked up as "Save_changes". If no entry or an
        /// empty one is found, the input itself is used. Every backslash in the result becomes a
        /// line break, and null or empty input gives an empty string.
        /// </summary>
        public static string lng(string theValue)
        {
            if (string.IsNullOrEmpty(theValue))
            {
                return "";
            }
            string result = ResourceLng.ResourceManager.GetString(theValue.Replace(' ', '_'), ResourceLng.Culture);
            if (string.IsNullOrEmpty(result))
            {
                result = theValue;
            }
            return result.Replace(@"\", Environment.NewLine);

        }

        /// <summary>
        /// Sets the value whether or not the key already exists, so callers avoid the duplicate-key
        /// exception that Add throws.
        /// </summary>
        public static void addOrReplaceToDictionary(Dictionary<InOutParams, object> theDictionary, InOutParams theKey, Object theValue)
        {
            if (theDictionary.ContainsKey(theKey))
                theDictionary[theKey] = theValue;
            else
                theDictionary.Add(theKey, theValue);
        }

        /// <summary>
        /// InOutParams.Id must be present or the indexer throws KeyNotFoundException. An ArrayList
        /// contributes its first item, but an empty one stays an ArrayList and, like any other
        /// unknown type, gives ciNewId (-1). Strings go through Int32.Parse, so non-numeric text
        /// throws.
        /// </summary>
        public static int getIdFromDictionaryAsInteger(Dictionary<InOutParams, object> theDictionary)
        {
            object tmp = theDictionary[InOutParams.Id];
            if ((tmp is ArrayList) && ((ArrayList)tmp).Count > 0)
                tmp = ((ArrayList)tmp)[0];

            if (tmp is decimal)
                return Decimal.ToInt32((decimal)tmp);
            else if (tmp is int)
                return (int)tmp;
            else if (tmp is string)
                return System.Int32.Parse((string)tmp);
            return ciNewId;
        }

        /// <summary>
        /// Unwraps the id the same way as getIdFromDictionaryAsInteger, but a string is returned as
        /// it is and a decimal such as 12.0 becomes "12". Unknown types give csNewId.
        /// </summary>
        public static string getIdFromDictionaryAsString(Dictionary<InOutParams, object> theDictionary)
        {
            object tmp = theDictionary[InOutParams.Id];
            if ((tmp is ArrayList) && ((ArrayList)tmp).Count > 0)
                tmp = ((ArrayList)tmp)[0];

            if (tmp is decimal)
                return Decimal.ToInt32((decimal)tmp).ToString();
            else if (tmp is int)
                return ((int)tmp).ToString();
            else if (tmp is string)
                return (string)tmp;
            return csNewId;
        }

        /// <summary>
        /// Every item of the binding source is cast to DataRowView, and only decimal or int field
        /// values are kept. DBNull and other types are dropped, so the list can be shorter than
        /// Count. The list replaces any earlier InOutParams.Ids entry.
        /// </summary>
        public static void addOrReplaceIdsToDictionaryAsInteger(Dictionary<InOutParams, object> theDictionary, BindingSource theBindingSource, string theFieldName)
        {
            ArrayList list = new ArrayList();
            Object obj = null;
            for (int i = 0; i < theBindingSource.Count; i++)
            {
                obj = ((System.Data.DataRowView)theBindingSource[i])[theFieldName];
                if (obj is decimal)
                    list.Add(Decimal.ToInt32((decimal)obj));
                else if (obj is int)
                    list.Add((int)obj);
            }
            addOrReplaceToDictionary(theDictionary, InOutParams.Ids, list);
        }

        /// <summary>
        /// Unlike the integer variant, items that are not DataRowView are skipped, and numbers are
        /// stored as their integer text, so 7m becomes "7".
        /// </summary>
        public static void addOrReplaceIdsToDictionaryAsString(Dictionary<InOutParams, object> theDictionary, BindingSource theBindingSource, string theFieldName)
        {
            ArrayList list = new ArrayList();
            Object obj = null;
            for (int i = 0; i < theBindingSource.Count; i++)
            {
                if (theBindingSource[i] is System.Data.DataRowView)
                {
                    obj = ((System.Data.DataRowView)theBindingSource[i])[theFieldName];
                    if (obj is string)
                        list.Add((string)obj);
                    else if (obj is decimal)
                        list.Add(Decimal.ToInt32((decimal)obj).ToString());
                    else if (obj is int)
                        list.Add(((int)obj).ToString());
                }
            }
            addOrReplaceToDictionary(theDictionary, InOutParams.Ids, list);
        }

        public static int ciNewId = -1;
        /// <summary>
        /// Static fields initialize in textual order, so ciNewId is already set here and this holds
        /// "-1".
        /// </summary>
        public static string csNewId = ciNewId.ToString();
        public static string csMessageDataWasChangedSave = "csMessageDataWasChangedSave";
        public static string csMessageDelete = "csMessageDelete";
        public static string csMessageDeleteSelected = "csMessageDeleteSelected";
        public static string csMessageDeleting = "csMessageDeleting";
        public static string csMessageCanNotDelete = "csMessageCanNotDelete";
        public static string csMessageSave = "csMessageSave";
        public static Color clDataGridViewEvenColor = Color.LightCyan;

    }



}
