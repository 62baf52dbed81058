/*
 * Wraps the Excel COM object model in late-bound classes and exports a DataGridView to a
 * worksheet. Most wrappers derive from BaseObject, hold one COM object and reach its members by
 * name through reflection, so the code needs no compile-time Excel types. Objects are reached
 * top-down. Excel attaches to or starts the application and fetches Workbooks, whose indexers
 * build Workbook wrappers, which lead on to Sheets, Sheet, Range, Font, Interior and Border. Each
 * wrapper returned by an indexer or Add is a new object that the caller must dispose, and Dispose
 * releases the COM reference along with any children fetched in the constructor. Cell addresses
 * may be written as R1C1 text, which Sheet turns into A1 notation before calling Excel.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace Galrivia.EasyTables.Util.Excel
{
    #region BaseObject
    /// <summary>
    /// Holds one COM object and reaches its members by name with Type.InvokeMember, so derived
    /// classes only name the Excel property or method and convert the result.
    /// </summary>
    public class BaseObject : IDisposable
    {
        /// <summary>
        /// The wrapped COM object; Excel assigns it inside its own constructor after using the
        /// parameterless base constructor.
        /// </summary>
        protected Object excelObject;

        public BaseObject(Object theExcelObject)
        {
            this.excelObject = theExcelObject;
        }

        /// <summary>
        /// Used by Excel, which obtains its COM object itself instead of receiving one.
        /// </summary>
        public BaseObject()
        {
        }

        /// <summary>
        /// Releases one reference of the runtime callable wrapper with Marshal.ReleaseComObject;
        /// null is ignored, so callers need not check first.
        /// </summary>
        public static void disposeObject(object theObject)
        {
            if (theObject != null)
            {
                Marshal.ReleaseComObject(theObject);
                theObject = null;
            }
        }

        /// <summary>
        /// Releases only the wrapped object; Range, Workbook and Excel override this to release the
        /// children they fetched first.
        /// </summary>
        public virtual void Dispose()
        {
            disposeObject(this.excelObject);
        }

        public object ExcelObject
        {
            get
            {
                return this.excelObject;
            }
        }

        /// <summary>
        /// Sets a named property late-bound; an unknown name or a value Excel rejects surfaces as
        /// an exception from InvokeMember.
        /// </summary>
        public void setProperty(String thePropertyName, object theValue)
        {
            this.excelObject.GetType().InvokeMember(thePropertyName, System.Reflection.BindingFlags.SetProperty, null, this.excelObject, new object[] { theValue });
        }

        public object getProperty(String thePropertyName)
        {
            return this.excelObject.GetType().InvokeMember(thePropertyName, System.Reflection.BindingFlags.GetProperty, null, this.excelObject, null);
        }

        /// <summary>
        /// Parameterized property read, as in Range("A1") or Borders(7); the extra arguments reach
        /// Excel in the given order.
        /// </summary>
        public object getProperty(String thePropertyName, object theParam1)
        {
            return this.excelObject.GetType().InvokeMember(thePropertyName, System.Reflection.BindingFlags.GetProperty, null, this.excelObject, new object[] { theParam1 });
        }

        public object getProperty(String thePropertyName, object theParam1, Object theParam2)
        {
            return this.excelObject.GetType().InvokeMember(thePropertyName, System.Reflection.BindingFlags.GetProperty, null, this.excelObject, new object[] { theParam1, theParam2 });
        }

        public object invokeMethod(String theMethodName)
        {
            return this.excelObject.GetType().InvokeMember(theMethodName, System.Reflection.BindingFlags.InvokeMethod, null, this.excelObject, null);
        }

        /// <summary>
        /// The single argument becomes the method's first positional parameter, as in Close(true)
        /// or Open(path).
        /// </summary>
        public object invokeMethod(String theMethodName, Object theParam1)
        {
            return this.excelObject.GetType().InvokeMember(theMethodName, System.Reflection.BindingFlags.InvokeMethod, null, this.excelObject, new object[] { theParam1 });
        }
    }
    #endregion

    #region Values
    /// <summary>
    /// Reads and writes a cell value by address without keeping a Range wrapper: each access
    /// fetches the range from the sheet, uses it once and releases it in finally, so no COM
    /// reference is left behind even when the call throws.
    /// </summary>
    public class Values
    {
        private Sheet sheet;

        public Values(Sheet theSheet)
        {
            this.sheet = theSheet;
        }

        /// <summary>
        /// The index may be A1 text such as "B3" or R1C1 text such as "R3C2"; both reach the same
        /// cell because Sheet.getRange converts R1C1 first.
        /// </summary>
        public Object this[string theIndex]
        {
            get
            {
                object range = sheet.getRange(theIndex);
                try
                {
                    return range.GetType().InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null, range, null);
                }
                finally
                {
                    BaseObject.disposeObject(range);
                }
            }
            set
            {
                object range = sheet.getRange(theIndex);
                try
                {
                    range.GetType().InvokeMember("Value", System.Reflection.BindingFlags.SetProperty, null, range, new object[] { value });
                }
                finally
                {
                    BaseObject.disposeObject(range);
                }
            }
        }
    }
    #endregion

    #region Font

    /// <summary>
    /// Late-bound access to a range's Font object; every getter asks Excel again, so nothing is
    /// cached.
    /// </summary>
    public class Font : BaseObject
    {
        public Font(object theExcelObject)
            : base(theExcelObject)
        { }

        public Boolean Bold
        {
            get
            {
                return Convert.ToBoolean(getProperty("Bold"));
            }
            set
            {
                setProperty("Bold", value);
            }
        }

        public Boolean Italic
        {
            get
            {
                return Convert.ToBoolean(getProperty("Italic"));
            }
            set
            {
                setProperty("Italic", value);
            }
        }

        public Boolean Underline
        {
            get
            {
                return Convert.ToBoolean(getProperty("Underline"));
            }
            set
            {
                setProperty("Underline", value);
            }
        }

        public int Size
        {
            get
            {
                return Convert.ToInt32(getProperty("Size"));
            }
            set
            {
                setProperty("Size", value);
            }
        }

        public String Name
        {
            get
            {
                return Convert.ToString(getProperty("Name"));
            }
            set
            {
                setProperty("Name", value);
            }
        }

        /// <summary>
        /// Excel exchanges colors as OLE color integers, and ColorTranslator converts both ways,
        /// e.g. Color.Red becomes 255 (0x0000FF, red in the low byte).
        /// </summary>
        public Color Color
        {
            get
            {
                return ColorTranslator.FromOle(Convert.ToInt32(getProperty("Color")));
            }
            set
            {
                setProperty("Color", ColorTranslator.ToOle(value));
            }
        }

    }

    #endregion

    #region Border
    /// <summary>
    /// Wraps one edge or diagonal obtained through Range.getBorder; the caller disposes it.
    /// </summary>
    public class Border : BaseObject
    {
        public Border(object theExcelObject)
            : base(theExcelObject)
        { }

        public Color Color
        {
            get
            {
                return ColorTranslator.FromOle(Convert.ToInt32(getProperty("Color")));
            }
            set
            {
                setProperty("Color", ColorTranslator.ToOle(value));
            }
        }

        /// <summary>
        /// Enum values are sent to Excel as int, and the integer Excel returns is cast back to the
        /// enum.
        /// </summary>
        public Excel.xlBorderWeight Weight
        {
            get
            {
                return (Excel.xlBorderWeight)Convert.ToInt32(getProperty("Weight"));
            }
            set
            {
                setProperty("Weight", (int)value);
            }
        }

        public Excel.xlLineStyle LineStyle
        {
            get
            {
                return (Excel.xlLineStyle)Convert.ToInt32(getProperty("LineStyle"));
            }
            set
            {
                setProperty("LineStyle", (int)value);
            }
        }


    }
    #endregion

    #region Borders
    /// <summary>
    /// Holds no COM object itself: it keeps the owning Range and asks it for a border each time it
    /// is indexed.
    /// </summary>
    public class Borders
    {
        private Range range;

        public Borders(Range theRange)
        {
            this.range = theRange;
        }

        /// <summary>
        /// Returns a new Border on every access, so two reads of the same index give two wrappers,
        /// each needing Dispose.
        /// </summary>
        public Border this[Excel.xlBordersIndex theIndex]
        {
            get
            {
                return new Border(this.range.getBorder(theIndex));
            }
        }
    }
    #endregion

    #region Interior

    /// <summary>
    /// Cell fill of a range; Color uses the same OLE conversion as Font.Color.
    /// </summary>
    public class Interior : BaseObject
    {
        public Interior(object theExcelObject)
            : base(theExcelObject)
        { }

        public Color Color
        {
            get
            {
                return ColorTranslator.FromOle(Convert.ToInt32(getProperty("Color")));
            }
            set
            {
                setProperty("Color", ColorTranslator.ToOle(value));
            }
        }
    }

    #endregion

    #region Range
    /// <summary>
    /// Wraps an Excel Range and fetches its Font and Interior once in the constructor, so the Font
    /// and Interior properties keep returning the same wrappers for the range's lifetime.
    /// </summary>
    public class Range : BaseObject
    {
        #region Fields
        private Font font;
        private Interior interior;
        private Borders borders;

        #endregion

        /// <summary>
        /// Construction makes two extra COM calls, so an object without Font or Interior members
        /// fails here rather than on first use.
        /// </summary>
        public Range(object theExcelObject)
            : base(theExcelObject)
        {
            this.font = new Font(getProperty("Font"));
            this.interior = new Interior(getProperty("Interior"));
            this.borders = new Borders(this);
        }

        /// <summary>
        /// Children are released before the range itself; the Borders helper holds no COM object
        /// and needs no release.
        /// </summary>
        public override void Dispose()
        {
            if (this.font != null)
                font.Dispose();
            if (this.interior != null)
                interior.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Returns the raw COM object for Borders(index), which the Borders indexer wraps.
        /// </summary>
        public object getBorder(Excel.xlBordersIndex theIndex)
        {
            return getProperty("Borders", (int)theIndex);
        }

        #region Properties
        public Borders Borders
        {
            get
            {
                return this.borders;
            }
        }

        public object Value
        {
            get
            {
                return getProperty("Value");
            }
            set
            {
                setProperty("Value", value);
            }
        }

        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        public Interior Interior
        {
            get
            {
                return interior;
            }
            set
            {
                interior = value;
            }
        }

        public Excel.xlHAlign HorizontalAlignment
        {
            get
            {
                return (Excel.xlHAlign)Convert.ToInt32(getProperty("HorizontalAlignment"));
            }
            set
            {
                setProperty("HorizontalAlignment", (int)value);
            }
        }

        /// <summary>
        /// Excel's ColumnWidth can be fractional, and the getter rounds it with Convert.ToInt32,
        /// e.g. 8.43 reads as 8.
        /// </summary>
        public int ColumnWidth
        {
            get
            {
                return Convert.ToInt32(getProperty("ColumnWidth"));
            }
            set
            {
                setProperty("ColumnWidth", value);
            }
        }

        /// <summary>
        /// "@" makes Excel treat entries as text; dataGridViewToExcel sets it on string columns.
        /// </summary>
        public String NumberFormat
        {
            get
            {
                return Convert.ToString(getProperty("NumberFormat"));
            }
            set
            {
                setProperty("NumberFormat", value);
            }
        }
        #endregion
    }
    #endregion

    #region Ranges

    /// <summary>
    /// Indexer front end for Sheet.getRange that wraps the result in a new Range the caller must
    /// dispose.
    /// </summary>
    public class Ranges
    {
        private Sheet sheet;

        public Ranges(Sheet theSheet)
        {
            this.sheet = theSheet;
        }

        public Range this[String theIndex]
        {
            get
            {
                return new Range(this.sheet.getRange(theIndex));
            }
        }

        /// <summary>
        /// Two corners give the rectangle between them, e.g. ["A1","C3"] or ["R1C1","R3C3"].
        /// </summary>
        public Range this[String theIndex, String theIndex2]
        {
            get
            {
                return new Range(this.sheet.getRange(theIndex, theIndex2));
            }
        }
    }

    #endregion

    #region Sheet

    /// <summary>
    /// Worksheet wrapper that turns R1C1 addresses into A1 before asking Excel for ranges, and
    /// offers them through the Values and Ranges helpers.
    /// </summary>
    public class Sheet : BaseObject
    {
        #region Values R1C1 to A1
        /// <summary>
        /// Letters indexed by the remainder of division by 26: remainder 0 maps to Z at position 0,
        /// 1 to A and 25 to Y.
        /// </summary>
        private static String csA1 = "ZABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static int ciA1 = 26;

        /// <summary>
        /// Any text that starts with R and contains C counts as R1C1, e.g. "R3C2"; null or empty
        /// gives false, and A1 text such as "B3" does not match.
        /// </summary>
        public static bool isIndexR1C1(string theValue)
        {
            if (String.IsNullOrEmpty(theValue))
                return false;
            return theValue.StartsWith("R") && theValue.Contains("C");
        }

        /// <summary>
        /// Converts a 1-based column number to letters, building the result right to left. A
        /// remainder of 0 needs the decrement: for 52 it gives Z, and 52/26 = 2 is reduced to 1,
        /// which gives A, so the result is "AZ". For 28 the steps give B and then A, so the result
        /// is "AB". Zero or negative input yields an empty string.
        /// </summary>
        public static string columnFromR1C1ToA1(int theValue)
        {
            string value = "";
            int index = 0;
            while (theValue > 0)
            {
                index = theValue % ciA1;
                value = csA1[index] + value;
                theValue = theValue / ciA1;
                if (index == 0)
                    theValue--;
            }
            return value;
        }

        /// <summary>
        /// Splits at the first C: for "R12C5" the row text is "12" and the column text "5", giving
        /// "E12". A non-numeric part makes int.Parse throw FormatException, and input that is not
        /// R1C1 is returned unchanged.
        /// </summary>
        public static string indexFromR1C1ToA1(string theValue)
        {
            if (isIndexR1C1(theValue))
            {
                int indxC = theValue.IndexOf("C");
                int column = int.Parse(theValue.Substring(indxC + 1));
                int row = int.Parse(theValue.Substring(1, indxC - 1));
                return columnFromR1C1ToA1(column) + row;
            }
            return theValue;
        }
        #endregion

        /// <summary>
        /// These helpers hold the sheet, not COM objects, so the inherited Dispose has nothing
        /// extra to release.
        /// </summary>
        private Values values;
        private Ranges ranges;


        public Sheet(Object theExcelObject)
            : base(theExcelObject)
        {
            this.values = new Values(this);
            this.ranges = new Ranges(this);
        }

        /// <summary>
        /// Returns the raw COM Range; the caller owns it and must release it, as Values and Ranges
        /// do.
        /// </summary>
        public object getRange(String theIndex)
        {
            return getProperty("Range", indexFromR1C1ToA1(theIndex));
        }

        public object getRange(String theIndex, String theIndex2)
        {
            return getProperty("Range", indexFromR1C1ToA1(theIndex), indexFromR1C1ToA1(theIndex2));
        }




        #region Properties
        public Values Values
        {
            get
            {
                return values;
            }
        }

        public Ranges Ranges
        {
            get
            {
                return this.ranges;
            }
        }

        #endregion
    }

    #endregion

    #region Sheets
    public class Sheets : BaseObject
    {

        public Sheets(object theExcelObject)
            : base(theExcelObject)
        {
        }

        /// <summary>
        /// Item takes a sheet name, or Excel's 1-based position in the int overload; each call
        /// returns a new Sheet to dispose.
        /// </summary>
        public Sheet this[String theIndex]
        {
            get
            {
                return new Sheet(getProperty("Item", theIndex));
            }
        }

        public Sheet this[int theIndex]
        {
            get
            {
                return new Sheet(getProperty("Item", theIndex));
            }
        }

        /// <summary>
        /// Calls Sheets.Add with Excel's defaults, under which the new sheet is inserted before the
        /// active one and becomes active.
        /// </summary>
        public Sheet Add()
        {
            return new Sheet(invokeMethod("Add"));
        }

        public int Count()
        {
            return Convert.ToInt32(getProperty("Count"));
        }
    }
    #endregion

    #region WorkBook

    /// <summary>
    /// Fetches its Sheets wrapper once in the constructor and releases it in Dispose before the
    /// workbook itself.
    /// </summary>
    public class Workbook : BaseObject
    {
        #region Fields
        private Sheets sheets;
        #endregion

        public Workbook(object theExcelObject)
            : base(theExcelObject)
        {
            this.sheets = new Sheets(getProperty("Sheets"));
        }

        public override void Dispose()
        {
            if (sheets != null)
                sheets.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// The flag is passed as Excel's SaveChanges argument of Close.
        /// </summary>
        public void Close(Boolean theApplyChanges)
        {
            invokeMethod("Close", theApplyChanges);
        }

        public void Save()
        {
            invokeMethod("Save");
        }

        public void SaveAs(String theFileName)
        {
            invokeMethod("SaveAs", theFileName);
        }

        #region Properties

        public Sheets Sheets
        {
            get
            {
                return sheets;
            }
        }
        #endregion

        /// <summary>
        /// Builds a new Sheet on each call instead of going through the Sheets wrapper.
        /// </summary>
        public Sheet ActiveSheet()
        {
            return new Sheet(getProperty("ActiveSheet"));
        }

    }
    #endregion

    #region Workbooks
    /// <summary>
    /// Wraps the application's Workbooks collection; each member that yields a workbook builds a
    /// new Workbook, which also fetches that workbook's Sheets.
    /// </summary>
    public class Workbooks : BaseObject
    {
        public Workbooks(object theExcelObject)
            : base(theExcelObject)
        {
        }

        public Workbook this[String theIndex]
        {
            get
            {
                return new Workbook(getProperty("Item", theIndex));
            }
        }

        public Workbook this[int theIndex]
        {
            get
            {
                return new Workbook(getProperty("Item", theIndex));
            }
        }

        public Workbook Add()
        {
            return new Workbook(invokeMethod("Add"));
        }

        /// <summary>
        /// Add with a file name creates a new workbook based on that file as a template instead of
        /// opening the file itself.
        /// </summary>
        public Workbook AddFromTemplate(String theFileName)
        {
            return new Workbook(invokeMethod("Add", theFileName));
        }

        /// <summary>
        /// Passes only the file name, so Excel's defaults apply to all other Open options.
        /// </summary>
        public Workbook OpenFromFile(String theFileName)
        {
            return new Workbook(invokeMethod("Open", theFileName));
        }

        public int Count()
        {
            return Convert.ToInt32(getProperty("Count"));
        }
    }
    #endregion

    #region Excel application
    /// <summary>
    /// Application wrapper and entry point; it also carries Excel's enum constants and the grid
    /// export.
    /// </summary>
    public class Excel : BaseObject
    {
        private static String APP_PROG_ID = "Excel.Application";
        private Workbooks workbooks;

        /// <summary>
        /// Attaches to a running Excel through GetActiveObject; if none is registered that call
        /// throws, and a new instance is created from the ProgID.
        /// </summary>
        public Excel()
        {
            try
            {
                this.excelObject = Marshal.GetActiveObject(APP_PROG_ID);
            }
            catch
            {
                Type objClassType = Type.GetTypeFromProgID(APP_PROG_ID);
                this.excelObject = Activator.CreateInstance(objClassType);
            }

            this.workbooks = new Workbooks(getProperty("Workbooks"));
        }


        /// <summary>
        /// Releases workbooks and then the application; GetTotalMemory(true) asks for a full
        /// garbage collection before returning, so wrappers no longer referenced are collected.
        /// </summary>
        public override void Dispose()
        {
            if (workbooks != null)
                workbooks.Dispose();
            base.Dispose();
            GC.GetTotalMemory(true);
        }

        /// <summary>
        /// Kills every local process named excel, whether or not this code started it; a process
        /// that cannot be killed makes Kill throw and ends the loop.
        /// </summary>
        public static void KillAllExcelProcesses()
        {
            Process[] AllProcesses = Process.GetProcessesByName("excel");

            foreach (Process process in AllProcesses)
                process.Kill();
        }

        #region Properties

        public Boolean Visible
        {
            get
            {
                return Convert.ToBoolean(getProperty("Visible"));
            }
            set
            {
                setProperty("Visible", value);
            }
        }

        public Boolean UserControl
        {
            get
            {
                return Convert.ToBoolean(getProperty("UserControl"));
            }
            set
            {
                setProperty("UserControl", value);
            }
        }

        /// <summary>
        /// dataGridViewToExcel switches this back on in its finally block.
        /// </summary>
        public Boolean ScreenUpdating
        {
            get
            {
                return Convert.ToBoolean(getProperty("ScreenUpdating"));
            }
            set
            {
                setProperty("ScreenUpdating", value);
            }
        }

        public Boolean DisplayAlerts
        {
            get
            {
                return Convert.ToBoolean(getProperty("DisplayAlerts"));
            }
            set
            {
                setProperty("DisplayAlerts", value);
            }
        }

        public xlWindowState WindowState
        {
            get
            {
                return (xlWindowState)Convert.ToInt32(getProperty("WindowState"));
            }
            set
            {
                setProperty("WindowState", (int)value);
            }
        }

        public xlReferenceStyle ReferenceStyle
        {
            get
            {
                return (xlReferenceStyle)Convert.ToInt32(getProperty("ReferenceStyle"));
            }
            set
            {
                setProperty("ReferenceStyle", (int)value);
            }
        }


        public Workbooks Workbooks
        {
            get
            {
                return this.workbooks;
            }
        }
        #endregion

        /// <summary>
        /// These enums carry Excel's own constant values and are sent unchanged through late
        /// binding, so they must not be renumbered.
        /// </summary>
        public enum xlWindowState : uint
        {
            xlMaximized = 4294963159U,
            xlMinimized = 4294963156U,
            xlNormal = 4294963153U
        }

        public enum xlBordersIndex : uint
        {
            xlDiagonalDown = 5U,
            xlDiagonalUp = 6U,
            xlEdgeBottom = 9U,
            xlEdgeLeft = 7U,
            xlEdgeRight = 10U,
            xlEdgeTop = 8U,
            xlInsideHorizontal = 12U,
            xlInsideVertical = 11U
        }

        public enum xlLineStyle : uint
        {
            xlContinuous = 1U,
            xlDash = 4294963181U,
            xlDashDot = 4U,
            xlDashDotDot = 5U,
            xlDot = 4294963178U,
            xlDouble = 4294963177U,
            xlLineStyleNone = 4294963154U,
            xlSlantDashDot = 13U
        }

        public enum xlBorderWeight : uint
        {
            xlHairline = 1U,
            xlMedium = 4294963158U,
            xlThick = 4U,
            xlThin = 2U
        }

        public enum xlReferenceStyle : uint
        {
            xlA1 = 1U,
            xlR1C1 = 4294963146U
        }

        public enum xlHAlign : uint
        {
            xlHAlignCenter = 4294963188U,
            xlHAlignCenterAcrossSelection = 7U,
            xlHAlignDistributed = 4294963179U,
            xlHAlignFill = 5U,
            xlHAlignGeneral = 1U,
            xlHAlignJustify = 4294963166U,
            xlHAlignLeft = 4294963165U,
            xlHAlignRight = 4294963144U
        }








        /// <summary>
        /// Copies grid columns and rows into a new worksheet of the first open workbook, starting
        /// at theStartRow and theStartColumn (values below 1 become 1). Only visible columns are
        /// copied, and when theColumnsHeaders is given, only those whose header text is in it.
        /// Either the selected rows or all rows are exported. The header row comes first, then a
        /// blank row, then one sheet row per grid row in grid order. theProcessingEvent fires after
        /// each row, and Excel is left visible whether or not the export succeeds.
        /// </summary>
        public static void dataGridViewToExcel(System.Windows.Forms.DataGridView theDataGridView, int theStartRow, int theStartColumn, ArrayList theColumnsHeaders, EventHandler theProcessingEvent)
        {
            using (Excel excel = new Excel())
            {
                try
                {
                    // An attached Excel may have no workbook open; one is added and only its
                    // wrapper is released, so the workbook itself stays open.
                    if (excel.Workbooks.Count() == 0)
                        excel.Workbooks.Add().Dispose();

                    if (theStartRow <= 0)
                        theStartRow = 1;
                    if (theStartColumn <= 0)
                        theStartColumn = 1;

                    // The wrappers are disposed, so no COM reference keeps the application running.
                    using (Workbook workbook = excel.Workbooks[1])
                    using (Sheet addedSheet = workbook.Sheets.Add())
                    using (Sheet excelSheet = workbook.ActiveSheet())
                    {
                        // The added sheet is the active one, so ActiveSheet returns it; row and
                        // column are 1-based sheet coordinates.
                        int row = theStartRow;
                        int column = theStartColumn;
                        //encabezados
                        SortedDictionary<int, DataGridViewColumn> columns = new SortedDictionary<int, DataGridViewColumn>();
                        // Keyed by DisplayIndex so the sorted dictionary yields columns in
                        // on-screen order, not in Columns collection order.
                        foreach (DataGridViewColumn gridColumn in theDataGridView.Columns)
                        {
                            columns.Add(gridColumn.DisplayIndex, gridColumn);
                        }
                        foreach (KeyValuePair<int, DataGridViewColumn> pair in columns)
                        {
                            DataGridViewColumn gridColumn = pair.Value;
                            Boolean allow = gridColumn.Visible;
                            // A null list exports every visible column; otherwise the header text
                            // must match a list entry exactly.
                            if (allow && theColumnsHeaders != null)
                                allow = theColumnsHeaders.Contains(gridColumn.HeaderText);
                            if (allow)
                            {
                                // Letters for the current sheet column, e.g. 3 gives "C", so the
                                // whole column "C:C" is formatted.
                                string columnLetter = Sheet.columnFromR1C1ToA1(column);
                                using (Range range = excelSheet.Ranges[string.Format("{0}:{0}", columnLetter)])
                                {
                                    // Grid width in pixels divided by 7 with integer division,
                                    // e.g. 100 pixels gives width 14.
                                    range.ColumnWidth = gridColumn.Width / 7;
                                    // Text format is set before any value is written, so string
                                    // cells keep their text, such as leading zeros, instead of
                                    // being converted by Excel.
                                    if (gridColumn.ValueType == typeof(System.String))
                                        range.NumberFormat = "@";
                                }
                                // Sheet.getRange converts the R1C1 text, e.g. "R1C3" becomes "C1".
                                using (Range range = excelSheet.Ranges[string.Format("R{0}C{1}", row, column)])
                                {
                                    range.Value = gridColumn.HeaderText;
                                    range.Font.Bold = true;
                                    range.HorizontalAlignment = Excel.xlHAlign.xlHAlignCenter;
                                }
                                // The sheet column advances only for exported columns, so skipped
                                // grid columns leave no gaps.
                                column++;
                            }
                        }
                        // Leaves one empty row between the headers and the data.
                        row += 2;
                        //filas
                        IList rows = null;
                        // Selected rows take precedence; with no selection, every row in Rows is
                        // exported.
                        DataGridViewSelectedRowCollection lsrc = theDataGridView.SelectedRows;
                        if (lsrc.Count > 0)
                            rows = lsrc;
                        else
                            rows = theDataGridView.Rows;
                        ///ESTO ES PORQUE QUIERO LAS FILAS ORDENAS TAL COMO APARECEN
                        List<DataGridViewRow> lRows = new List<DataGridViewRow>(rows.Count);
                        // Walks the grid in index order and keeps rows found in the chosen set;
                        // Contains is a linear search, so the cost grows with row count times
                        // selection size.
                        for (int indx = 0; indx < theDataGridView.RowCount; ++indx)
                        {
                            if (rows.Contains(theDataGridView.Rows[indx]))
                                lRows.Add(theDataGridView.Rows[indx]);
                        }
                        for (int i = 0; i < lRows.Count; i++)
                        {
                            DataGridViewRow row1 = lRows[i];
                            // Each grid row restarts at the start column, and the same visibility
                            // and header filter as above keeps each value under its header.
                            column = theStartColumn;
                            foreach (KeyValuePair<int, DataGridViewColumn> pair in columns)
                            {
                                DataGridViewColumn gridColumn = pair.Value;
                                Boolean allow = gridColumn.Visible;
                                if (allow && theColumnsHeaders != null)
                                    allow = theColumnsHeaders.Contains(gridColumn.HeaderText);
                                if (allow)
                                {
                                    // The cell is looked up by the column's Index because the loop
                                    // runs in DisplayIndex order.
                                    DataGridViewCell cell = row1.Cells[gridColumn.Index];
                                    String value = "";
                                    // Null and DBNull become an empty string; decimals use their
                                    // raw ToString, so the grid's display format is not copied,
                                    // while other types use the formatted text shown in the grid.
                                    if (cell.Value != null && cell.Value != DBNull.Value)
                                    {
                                        if (cell.ValueType == typeof(System.Decimal))
                                        {
                                            value = cell.Value.ToString();
                                        }
                                        else
                                        {
                                            value = cell.FormattedValue.ToString();
                                        }
                                    }
                                    // Every value is written as a string, and each write fetches
                                    // and releases its own range through Values.
                                    excelSheet.Values[string.Format("R{0}C{1}", row, column)] = value;
                                    column++;
                                }
                            }
                            // The grid row's index is passed as sender, with null event args.
                            if (theProcessingEvent != null)
                                theProcessingEvent(row1.Index, null);
                            row++;
                        }

                    }
                }
                finally
                {
                    // Runs even if the export throws and before the using block disposes the
                    // wrapper, so Excel ends up shown with screen updating on.
                    excel.ScreenUpdating = true;
                    excel.Visible = true;
                }
            }
        }
    }
    #endregion
}
