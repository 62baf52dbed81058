/*
 * Static WinForms drag-and-drop helpers that take text from dropped data in text, HTML or
 * file-drop format, parse it as decimal or DateTime when needed, and set DragOver effects to
 * match. Each dragOver method runs the same extraction and parsing as its dragDrop counterpart, so
 * a drag is accepted only where the drop would succeed. On a DataGridView, the cell under the
 * pointer picks the handler by its ValueType, and an optional callback may veto the write. An
 * Alt+click on a cell starts a drag of its value as text.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;


namespace Galrivia.EasyTables.Util
{
    public class dragDrop
    {
        /// <summary>
        /// Receives the parsed value and the target cell before the write; returning false leaves
        /// the cell unchanged.
        /// </summary>
        public delegate Boolean BeforeInsertValueToCellEventHandler(object theValue, DataGridViewCell theCell);

        private static Boolean isPresentText(DragEventArgs e)
        {
            return e.Data.GetDataPresent(DataFormats.Text) || e.Data.GetDataPresent(DataFormats.Html) || e.Data.GetDataPresent(DataFormats.FileDrop);
        }

        /// <summary>
        /// Returns false unless the effect is Copy or Move, so during DragOver it works only after
        /// an effect has been set. Formats are tried in the order text, HTML, file drop. A file
        /// drop yields the first path; with an empty list theValue keeps its old content while the
        /// method still returns true.
        /// </summary>
        public static Boolean dragDropText(ref string theValue, DragEventArgs e)
        {
            if (e.Effect != DragDropEffects.Copy && e.Effect != DragDropEffects.Move)
                return false;

            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                theValue = e.Data.GetData(DataFormats.Text).ToString();
                return true;
            }

            if (e.Data.GetDataPresent(DataFormats.Html))
            {
                // The HTML format wraps the dropped part in header lines and a page; the part
                // stands between the StartFragment and EndFragment comments, and its text is kept.
                string html = e.Data.GetData(DataFormats.Html).ToString();
                int start = html.IndexOf("<!--StartFragment-->");
                int end = html.IndexOf("<!--EndFragment-->");
                if (start >= 0 && end > start)
                    html = html.Substring(start, end - start);
                // HtmlDecode turns entities left after stripHTML, such as &amp;, back into
                // characters before the result is trimmed.
                theValue = System.Web.HttpUtility.HtmlDecode(HtmlConverter.stripHTML(html)).Trim();
                return true;
            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length > 0)
                    theValue = files[0];
                return true;
            }

            return false;
        }

        public static void dragOverText(DragEventArgs e)
        {
            if (isPresentText(e))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// True only when text was found and parses as a decimal in the current culture; on a
        /// failed parse TryParse sets theValue to 0.
        /// </summary>
        public static Boolean dragDropDecimal(ref decimal theValue, DragEventArgs e)
        {
            string lsV = "";
            if (dragDropText(ref lsV, e))
            {
                if (decimal.TryParse(lsV, out theValue))
                {
                    return true;
                }
            }
            return false;
        }

        public static void dragOverDecimal(DragEventArgs e)
        {
            dragOverText(e);
            // dragOverText has just set Copy, which is what lets dragDropText read the data; the
            // parse then decides whether Copy stays.
            if (e.Effect == DragDropEffects.Copy)
            {
                decimal lV = 0;
                if (!dragDropDecimal(ref lV, e))
                {
                    e.Effect = DragDropEffects.None;
                }
            }

        }

        /// <summary>
        /// Works like dragDropDecimal but with DateTime.TryParse; on a failed parse theValue
        /// becomes DateTime.MinValue.
        /// </summary>
        public static Boolean dragDropDateTime(ref DateTime theValue, DragEventArgs e)
        {
            string lsV = "";
            if (dragDropText(ref lsV, e))
            {
                if (DateTime.TryParse(lsV, out theValue))
                {
                    return true;
                }
            }
            return false;
        }

        public static void dragOverDateTime(DragEventArgs e)
        {
            dragOverText(e);
            if (e.Effect == DragDropEffects.Copy)
            {
                DateTime lV = DateTime.Now;
                if (!dragDropDateTime(ref lV, e))
                {
                    e.Effect = DragDropEffects.None;
                }
            }
        }

        /// <summary>
        /// theInClient false means screen coordinates, as DragEventArgs supply, which are converted
        /// to grid client coordinates. Header hits give negative indexes, and the last row is
        /// excluded: with RowCount 5, only rows 0 to 3 can be returned.
        /// </summary>
        private static DataGridViewCell getCellForPoint(DataGridView theGrid, int theX, int theY, bool theInClient)
        {
            System.Drawing.Point lpPoint = new System.Drawing.Point(theX, theY);
            if (!theInClient)
                lpPoint = theGrid.PointToClient(lpPoint);
            DataGridView.HitTestInfo hitTestInfo = theGrid.HitTest(lpPoint.X, lpPoint.Y);
            if (hitTestInfo.RowIndex >= 0 && hitTestInfo.ColumnIndex >= 0 && hitTestInfo.RowIndex < theGrid.RowCount - 1 && hitTestInfo.ColumnIndex < theGrid.ColumnCount)
            {
                return theGrid.Rows[hitTestInfo.RowIndex].Cells[hitTestInfo.ColumnIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only string, decimal and DateTime cells accept drops. For other types or unparsable text
        /// the value stays null and false is returned; true means the cell was written.
        /// </summary>
        public static Boolean dragDropDataGridView(DataGridView theGrid, DragEventArgs e, BeforeInsertValueToCellEventHandler onBeforeInsertValueToCell)
        {
            if (isPresentText(e))
            {
                DataGridViewCell lCell = getCellForPoint(theGrid, e.X, e.Y, false);
                if (lCell != null)
                {
                    Type valueType = lCell.ValueType;
                    object value = null;
                    if (valueType == typeof(string))
                    {
                        string lsV = "";
                        if (dragDropText(ref lsV, e))
                            value = lsV;
                    }
                    else if (valueType == typeof(decimal))
                    {
                        decimal lV = 0;
                        if (dragDropDecimal(ref lV, e))
                            value = lV;
                    }
                    else if (valueType == typeof(DateTime))
                    {
                        DateTime lV = DateTime.Now;
                        if (dragDropDateTime(ref lV, e))
                            value = lV;
                    }
                    if (value != null)
                    {
                        Boolean allow = true;
                        if (onBeforeInsertValueToCell != null)
                            allow = onBeforeInsertValueToCell(value, lCell);
                        if (allow)
                        {
                            lCell.Value = value;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static void dragOverDataGridView(DataGridView theGrid, DragEventArgs e)
        {
            DataGridViewCell lCell = getCellForPoint(theGrid, e.X, e.Y, false);
            if (lCell != null)
            {
                Type valueType = lCell.ValueType;
                if (valueType == typeof(string))
                {
                    dragOverText(e);
                }
                else if (valueType == typeof(decimal))
                {
                    dragOverDecimal(e);
                }
                else if (valueType == typeof(DateTime))
                {
                    dragOverDateTime(e);
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        public static void doDragDropGridView(DataGridView theGrid, MouseEventArgs e)
        {
            // Needs a single left click with Alt as the only modifier, so Ctrl+Alt does not start
            // a drag.
            if (e.Button == MouseButtons.Left && e.Clicks == 1 && Control.ModifierKeys == Keys.Alt)
            {
                // MouseEventArgs coordinates are already client coordinates.
                DataGridViewCell lCell = getCellForPoint(theGrid, e.X, e.Y, true);
                if (lCell != null && !lCell.IsInEditMode)
                {
                    Object value = lCell.Value;
                    if (value != null)
                    {
                        try
                        {
                            // Cells of other value types start no drag.
                            Type valueType = lCell.ValueType;
                            if (valueType == typeof(string))
                            {
                                theGrid.DoDragDrop(value, DragDropEffects.Copy);
                            }
                            else if (valueType == typeof(decimal))
                            {
                                // Decimals and dates are sent as current-culture strings, which
                                // the parse helpers read back at the drop target.
                                String lsV = ((decimal)value).ToString();
                                theGrid.DoDragDrop(lsV, DragDropEffects.Copy);
                            }
                            else if (valueType == typeof(DateTime))
                            {
                                DateTime ldV = (DateTime)value;
                                theGrid.DoDragDrop(ldV.ToString(), DragDropEffects.Copy);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }
}
