/*
 * Works out where the application keeps its data, config, backup and file folders, creates them,
 * and on first start writes config.xml and default.xml from embedded bytes. It also holds shared
 * resource keys, column type ids, colours and image indexes, loads and saves the config and
 * default DataSets as XML with schema, and converts colours, decimals, font styles, alignments and
 * icons to and from their stored forms. One piece of shared state, set once when the class is
 * first used, decides whether every path is built beside the executable or under the user's
 * Personal folder. checkConfigAndDefaultDataSetBeforeStart has to run before loadConfigDataSource
 * or loadDefaultDataSource, because those two read files it creates if they are missing.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.IO;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Text;
using Galrivia.EasyTables.Util;

namespace Galrivia.EasyTables {
    /// <summary>
    /// All members are static, so the class is never instantiated and every caller shares the same
    /// fields, including the mutable public ones.
    /// </summary>
    public class EasyTablesHelper {
        public const string csApplicationName = "EasyTables";
        /// <summary>
        /// Column name that holds the display name in T_COLUMN_TYPE and T_COLUMN rows built below;
        /// the id goes in "ID" and the readable name goes here.
        /// </summary>
        public const string csFieldName_NAME = "NAME";
        public const string csFieldName_FILENAME = "FILENAME";

        /// <summary>
        /// Set once by the static constructor from the executable's path and never changed
        /// afterwards, so the root folder chosen by getDataRootFolderName stays the same for the
        /// whole process.
        /// </summary>
        private static bool _isCurrentDriveRemovable = false;

        #region ========== < default.xml (T_COLUMN) > ==========
        /// <summary>
        /// Literal text rather than a resource key; the NewLine splits it into two lines when it is
        /// shown.
        /// </summary>
        public static string csApplicationAlreadyRunning = "EasyTables is already running." + System.Environment.NewLine + "Please click on EasyTables icon in tray.";

        public static string csColumn_Id = "ID";
        /// <summary>
        /// Most cs* strings from here on are keys for lng, which returns the key itself when no
        /// resource matches. A missing translation therefore shows text such as "csColumn_Name"
        /// instead of failing.
        /// </summary>
        public static string csColumn_Name = "csColumn_Name";
        public static string csColumn_Type = "csColumn_Type";
        public static string csColumn_IsVisible = "csColumn_IsVisible";
        public static string csColumn_IsReadonly = "csColumn_IsReadonly";
        public static string csColumn_Comments = "csColumn_Comments";
        public static string csColumn_Format = "csColumn_Format";
        public static string csColumn_DefaultValue = "csColumn_DefaultValue";
        public static string csColumn_IsSelecting = "csColumn_IsSelecting";
        public static string csColumn_IsComboBox = "csColumn_IsComboBox";
        public static string csColumn_Expression = "csColumn_Expression";


        public static string csColumnTypeLng = "csColumnTypeLng_";
        public static string csColumnNameLng = "csColumnNameLng_";
        /// <summary>
        /// The display name of each column type is also where its id comes from:
        /// debugCreateConfigDataSource stores ToUpper of it as the ID, e.g. "Date and time" becomes
        /// "DATE AND TIME". lng looks it up as the key "Date_and_time".
        /// </summary>
        public static string csColumnTypeId_String = "String";
        public static string csColumnTypeId_FileName = "File name";
        public static string csColumnTypeId_FolderName = "Folder name";
        public static string csColumnTypeId_DateTime = "Date and time";
        public static string csColumnTypeId_Date = "Date";
        public static string csColumnTypeId_Time = "Time";
        public static string csColumnTypeId_Bool = "Check box";
        public static string csColumnTypeId_Int = "Integer";
        public static string csColumnTypeId_Decimal = "Decimal";
        public static string csColumnTypeId_Currency = "Currency";
        public static string csColumnTypeId_Dollar = "Currency Dollar";
        public static string csColumnTypeId_Euro = "Currency Euro";
        public static string csColumnTypeId_Image = "Image";
        public static string csColumnTypeId_Button = "Button";
        #endregion

        public static string csNewColumnName = "csNewColumnName";

        public static string csError = "csError";
        public static string csWarning = "csWarning";

        public static string csAdd = "csAdd";
        public static string csOpen = "csOpen";
        public static string csSave = "csSave";
        public static string csShow = "csShow";
        public static string csEdit = "csEdit";
        public static string csDelete = "csDelete";
        public static string csDeleteFromMenu = "csDeleteFromMenu";
        public static string csDeletePermanently = "csDeletePermanently";

        public static string csCopyFromMenu = "csCopyFromMenu";
        public static string csEmptyCopyFromMenu = "csEmptyCopyFromMenu";
        public static string csClear = "csClear";
        public static string csEnableDisable = "csEnableDisable";
        public static string csSelectConditionLabelTextFrom = "csFrom";
        public static string csSelectConditionLabelTextTo = "csTo";
        public static string csEditParams = "csEditParams";
        public static string csDone = "csDone";

        public static string csComments = "csComments";

        public static string csFileName = "csFileName";
        public static string csCopyFileNamePrefix = "csCopyFileNamePrefix";
        public static string csCopyNamePrefix = "csCopyFileNamePrefix";

        public static string csErrorLoadingConfig = "csErrorLoadingConfig";
        public static string csErrorLoadingFile = "csErrorLoadingFile";
        public static string csErrorLoadingDefault = "csErrorLoadingDefault"; 

        public static string csErrorNameIsAbsent = "csErrorNameIsAbsent";
        public static string csErrorFileNameIsAbsent = "csErrorFileNameIsAbsent";
        public static string csErrorFileNameIsDad = "csErrorFileNameIsDad";
        public static string csErrorFileNameIsUsed = "csErrorFileNameIsUsed";
        public static string csErrorFileNotFound = "csErrorFileNotFound";
        public static string csErrorGridCellInputIsInvalid = "csErrorGridCellInputIsInvalid";
        public static string csErrorGridCellInputNeededAs = "csErrorGridCellInputNeededAs";
        public static string csErrorInvalidDecimal = "csErrorInvalidDecimal";
        public static string csErrorInvalidFile = "csErrorInvalidFile";
        public static string csErrorLoadingOptions = "csErrorLoadingOptions";
        public static string csErrorSaveOptions = "csErrorSaveOptions";
        public static string csErrorFileIsNotCompatible = "csErrorFileIsNotCompatible";
        public static string csErrorNothingSelectedRows = "csErrorNothingSelectedRows";
        public static string csErrorFileOrPasswordIsInvalid = "csErrorFileOrPasswordIsInvalid";
        public static string csErrorPasswordIsInvalid = "csErrorPasswordIsInvalid";
        public static string csErrorPasswordAreDifferent = "csErrorPasswordAreDifferent";

        public static string csErrorLoadingAssembly = "csErrorLoadingAssembly";
        public static string csErrorObjectNotFound = "csErrorObjectNotFound";
        public static string csErrorAssemblyInternalError = "csErrorAssemblyInternalError";

        public static string csWarningDataTypeChanged = "csWarningDataTypeChanged";
        public static string csWarningFileExists = "csWarningFileExists";
        public static string csWarningFileReplace = "csWarningFileReplace";
        public static string csWarningUpdateExistingRows = "csWarningUpdateExistingRows"; //csWarningUpdateExistingRows
        public static string csWarningTableExists = "csWarningTableExists"; //csWarningTableExists
        public static string csWarningTableReplace = "csWarningTableReplace"; //csWarningTableReplace
        public static string csWarningClearAllDataFromTable = "csWarningClearAllDataFromTable";
        public static string csWarningTableRestore = "csWarningTableRestore";

        public static string csMessageSavedInFile = "csMessageSavedInFile";
        public static string csMessageFileAdded = "csMessageFileAdded";
        public static string csMessageSummaryInfoColumnsTotal = "csMessageSummaryInfoColumnsTotal";
        public static string csMessageSummaryInfoTotal = "csMessageSummaryInfoTotal";
        public static string csMessageSummaryInfoColumnsComboBoxTotal = "csMessageSummaryInfoColumnsComboBoxTotal";
        public static string csMessageForColumn = "csMessageForColumn";
        public static string csMessageSummaryInfoReportLink = "csMessageSummaryInfoReportLink";
        public static string csMessageSummaryInfoDiagram = "csMessageSummaryInfoDiagram";

        public static string csMessageEvaluationVersion = "csMessageEvaluationVersion";
        public static string csMessageRegistredTo = "csMessageRegistredTo";
        public static string csMessageRegistrationInvalidNameOrKey = "csMessageRegistrationInvalidNameOrKey";
        public static string csMessageRegistrationThanks = "csMessageRegistrationThanks";
        public static string csMessageForCancelClickEsc = "csMessageForCancelClickEsc";

        public static string csFileSize = "csFileSize";
        public static string csFilter = "csFilter";
        public static string csInputPasswordWithMouse = "csInputPasswordWithMouse";
        public static string csConfirmPasswordWithMouse = "csConfirmPasswordWithMouse";
        public static string csTable = "csTable";
        public static string csFile = "csFile";
        public static string csTableFileName = "csTableFileName";

        /// <summary>
        /// Folder and file names that are appended to the root from getDataRootFolderName with a
        /// backslash separator.
        /// </summary>
        public static string csConfigFolderName = "Config";
        public static string csDataFolderName = "Data";
        public static string csBackupDeletedFolderName = "Deleted";
        public static string csBackupFolderName = "Backup";
        public static string csFilesFolderName = "Files";
        public static string csConfigFileName = "config.xml";
        public static string csDefaultFileName = "default.xml";
        public static string csLogFileName = "log.txt";
        public static string csDebugFileName = "et_debug.txt";
        public static string csIconsFolderName = "Icons";
        public static string csReportFolderName = "Reports";
        public static string csReportSummaryInfoFileName = "ReportSummaryInfo.rdlc";

        public static string csTuningSaverCommonSection = "CommonSection";
        public static string csTuningSaverFileDialogSection = "FileDialogSection";
        public static string csTuningSaverOptionsWindow = "OptionsWindow";

        /// <summary>
        /// clReadOnly is Moccasin and clNegative is Red. The fields are public and mutable, so a
        /// caller that assigns them changes the colour for every later reader.
        /// </summary>
        public static Color clReadOnly = Color.Moccasin;
        public static Color clNegative = Color.Red;

        /// <summary>
        /// Integer image positions. ciImageDelete and ciImageTableDelete both use 2.
        /// </summary>
        public static int ciImageAdd = 0;
        public static int ciImageDelete = 2;
        public static int ciImageEdit = 1;

        public static int ciImageTable = 21;
        public static int ciImageTableAdd = 19;
        public static int ciImageTableDelete = 2;
        public static int ciImageTableEdit = 20;

        public static int ciImageCalendar = 13;
        public static int ciImageFolderOpen = 15;
        public static int ciImageFileOpen = 16;
        public static int ciImageTextEditor = 14;

        public static int ciImageOptions = 18;
        public static int ciImageExpression = 9;  //9
        public static int ciImageCalc = 12; //12

        public static int ciEcryptKey = 101;
        /// <summary>
        /// Caps how many items a combo box column shows in its drop-down at once (16).
        /// </summary>
        public static int ciComboBoxColumnMaxDropDownItems         = 16;
        /// <summary>
        /// Starts as null and nothing in this class assigns it, so any user must check it before
        /// logging.
        /// </summary>
        public static LoggerInFile Logger = null;

        /// <summary>
        /// The static constructor runs before the first member of the class is used, so the
        /// removable-drive check is made once per process, before any path getter can read the
        /// flag.
        /// </summary>
        static EasyTablesHelper() {
            _isCurrentDriveRemovable = Util.Util.isDriveRemovable(System.Windows.Forms.Application.ExecutablePath);
        }

        /// <summary>
        /// Returns the executable's folder. GetDirectoryName gives null or empty only for a root
        /// path, and then the first two characters of the executable path (drive letter and colon,
        /// e.g. "E:") are used instead.
        /// </summary>
        public static string getApplicationFolder() {
            string folder = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            if (string.IsNullOrEmpty(folder)) {
                return Application.ExecutablePath.Substring(0, 2);
            } else {
                return folder;
            }
        }

        /// <summary>
        /// On a removable drive the data lives beside the executable, so it travels with the drive.
        /// Otherwise it goes to the Personal (Documents) folder plus "\EasyTables". Every other
        /// path getter builds on this value.
        /// </summary>
        public static string getDataRootFolderName() {
            return _isCurrentDriveRemovable ? getApplicationFolder() : Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "EasyTables";
        }

        /// <summary>
        /// Creates the root and then the Data, Config, Deleted, Backup and Files subfolders if they
        /// don't exist. Reports is not created here; getReportFolderName creates it when asked.
        /// </summary>
        public static void checkDataAndConfigFolders() {
            string folderName = getDataRootFolderName();
            if (!Directory.Exists(folderName)) {
                Directory.CreateDirectory(folderName);
            }

            folderName = getDataRootFolderName() + @"\" + csDataFolderName;
            if (!Directory.Exists(folderName)) {
                Directory.CreateDirectory(folderName);
            }

            folderName = getDataRootFolderName() + @"\" + csConfigFolderName;
            if (!Directory.Exists(folderName)) {
                Directory.CreateDirectory(folderName);
            }

            folderName = getDataRootFolderName() + @"\" + csBackupDeletedFolderName;
            if (!Directory.Exists(folderName)) {
                Directory.CreateDirectory(folderName);
            }

            folderName = getDataRootFolderName() + @"\" + csBackupFolderName;
            if (!Directory.Exists(folderName)) {
                Directory.CreateDirectory(folderName);
            }

            folderName = getDataRootFolderName() + @"\" + csFilesFolderName;
            if (!Directory.Exists(folderName)) {
                Directory.CreateDirectory(folderName);
            }
        }

        public static string getDataFolderName() {
            return getDataRootFolderName() + "\\" + csDataFolderName;
        }

        public static string getBackupDeletedFolderName() {
            return getDataRootFolderName() + "\\" + csBackupDeletedFolderName;
        }

        public static string getBackupFolderName() {
            return getDataRootFolderName() + "\\" + csBackupFolderName;
        }

        public static string getFilesFolderName() {
            return getDataRootFolderName() + "\\" + csFilesFolderName;
        }

        /// <summary>
        /// Adds ".xml" if it is missing, then treats any name containing a slash or backslash as a
        /// path to use as given. A bare name is placed in the Data folder, e.g. "Books" becomes
        /// root\Data\Books.xml. The suffix check is case-sensitive, so "List.XML" gets ".xml"
        /// appended.
        /// </summary>
        public static string getDataFullFileName(string theFileName) {
            if (!theFileName.EndsWith(".xml")) {
                theFileName += ".xml";
            }

            if (theFileName.Contains("\\") || theFileName.Contains("/")) {
                return theFileName;
            } else {
                return getDataRootFolderName() + "\\" + csDataFolderName + "\\" + theFileName;
            }
        }

        /// <summary>
        /// True only when the file's own directory equals the full Data folder path, ignoring case.
        /// A bare file name has no directory and gives false, and files in subfolders of Data give
        /// false too.
        /// </summary>
        public static bool isFileNameFromDataFolder(string theFileName) {
            string sFolder = Path.GetDirectoryName(theFileName);
            return !string.IsNullOrEmpty(sFolder) && Path.GetFullPath(getDataFolderName()).Equals(sFolder, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Reverses getDataFullFileName for files stored directly in Data: root\Data\Books.xml
        /// comes back as "Books.xml". A file anywhere else keeps its full path, with ".xml" added
        /// if it was missing.
        /// </summary>
        public static string getDataShortFileNameIfPossible(string theFileName) {
            if (!theFileName.EndsWith(".xml")) {
                theFileName += ".xml";
            }

            if (isFileNameFromDataFolder(theFileName)) {
                return Path.GetFileName(theFileName);
            } else {
                return theFileName;
            }
        }

        /// <summary>
        /// Drops any folder from the name, makes sure it ends in ".xml", and adds a timestamp to
        /// seconds in front, giving names like yyyy_MM_dd_HHmmss_Books.xml in the Deleted folder.
        /// Two calls for the same name within one second give the same path.
        /// </summary>
        public static string getBackupDeletedFullFileName(string theFileName) {
            string fileName = Path.GetFileName(theFileName);

            if (!fileName.EndsWith(".xml")) {
                fileName += ".xml";
            }

            fileName = DateTime.Now.ToString("yyyy_MM_dd_HHmmss_") + fileName;

            return getBackupDeletedFolderName() + @"\" + fileName;
        }

        /// <summary>
        /// Builds a name the same way as getBackupDeletedFullFileName, but the path points into the
        /// Backup folder.
        /// </summary>
        public static string getBackupFullFileName(string theFileName) {
            string fileName = Path.GetFileName(theFileName);

            if (!fileName.EndsWith(".xml")) {
                fileName += ".xml";
            }

            fileName = DateTime.Now.ToString("yyyy_MM_dd_HHmmss_") + fileName;

            return getBackupFolderName() + @"\" + fileName;
        }

        public static string getConfigFolderName() {
            return getDataRootFolderName() + @"\" + csConfigFolderName;
        }

        public static string getConfigDataSourceFileName() {
            return getConfigFolderName() + @"\" + csConfigFileName;
        }

        public static string getLogFileName() {
            return EasyTablesHelper.getConfigFolderName() + @"\" + csLogFileName;
        }

        public static string getDefaultDataSourceFileName() {
            return getConfigFolderName() + @"\" + csDefaultFileName;
        }

        /// <summary>
        /// Unlike the other folder getters, this one creates the Reports folder on demand, so
        /// callers can write into the returned path straight away.
        /// </summary>
        public static string getReportFolderName() {
            string folder = getDataRootFolderName() + @"\" + csReportFolderName;
            if (!Directory.Exists(folder)) {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// Makes the folders, then writes each embedded resource to disk only when its file is
        /// missing. Existing config.xml and default.xml files, including any edits made to them,
        /// are never overwritten. FileMode.Create is used only after that existence check.
        /// </summary>
        public static void checkConfigAndDefaultDataSetBeforeStart() {
            checkDataAndConfigFolders();

            if (!File.Exists(getConfigDataSourceFileName())) {
                using (MemoryStream mStream = new MemoryStream(ResourceDefault._config)) {
                    using (FileStream fstream = new FileStream(getConfigDataSourceFileName(), FileMode.Create)) {
                        mStream.WriteTo(fstream);
                        fstream.Flush();
                        fstream.Close();
                    }
                }
            }

            if (!File.Exists(getDefaultDataSourceFileName())) {
                using (MemoryStream mStream = new MemoryStream(ResourceDefault._default)) {
                    using (FileStream fstream = new FileStream(getDefaultDataSourceFileName(), FileMode.Create)) {
                        mStream.WriteTo(fstream);
                        fstream.Flush();
                        fstream.Close();
                    }
                }
            }
        }

        public static bool isCorrectFileName(string theFileName) {
            return true;
        }

        /// <summary>
        /// A new GUID in its default string form: 36 characters with four hyphens.
        /// </summary>
        public static string getNewId() {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Tells GUID ids made by getNewId apart from other ids by the hyphen alone. Column type
        /// ids such as "STRING" and column names such as "CREATE_DT" contain no hyphen, so they
        /// give false.
        /// </summary>
        public static bool isStringTheGuid(string theValue) {
            return theValue.Contains("-");
        }

        /// <summary>
        /// Empty or null input gives "". Spaces become underscores for the resource lookup in
        /// ResourceLng.Culture, and when nothing is found the input itself is returned. A backslash
        /// in the result is turned into a line break, so one resource string can hold several
        /// lines.
        /// </summary>
        public static string lng(string theValue) {
            if (string.IsNullOrEmpty(theValue)) {
                return "";
            }

            string text = ResourceLng.ResourceManager.GetString(theValue.Replace(' ', '_'), ResourceLng.Culture);
            if (string.IsNullOrEmpty(text)) {
                text = theValue;
            }

            return text.Replace("\\", Environment.NewLine);
        }

        /// <summary>
        /// AcceptChanges runs first so every row is written in its current state. WriteSchema
        /// stores column types in the file, and ReadSchema in loadConfigDataSource uses them to
        /// rebuild the same typed tables.
        /// </summary>
        public static void saveConfigDataSource(DataSet theDataSet) {
            theDataSet.AcceptChanges();
            theDataSet.WriteXml(getConfigDataSourceFileName(), XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Clear empties all tables before reading, so rows from an earlier load are not kept. The
        /// code expects the file to contain T_DATASOURCE with an ID column and keys that table on
        /// ID. The final AcceptChanges marks all loaded rows unchanged, so only later edits count
        /// as changes.
        /// </summary>
        public static void loadConfigDataSource(DataSet theDataSet) {
            theDataSet.Clear();
            theDataSet.ReadXml(getConfigDataSourceFileName(), XmlReadMode.ReadSchema);
            //テーブルにプライマリーキーが無い場合の処理
            DataTable table = theDataSet.Tables["T_DATASOURCE"];
            if (table.PrimaryKey == null || table.PrimaryKey.Length == 0) {
                table.PrimaryKey = new DataColumn[] { table.Columns["ID"] };
            }
            theDataSet.AcceptChanges();
        }

        /// <summary>
        /// Replaces every row of T_COLUMN_TYPE with 14 built-in column types. Each type stores the
        /// .NET data type name (e.g. "System.DateTime"), the assembly-qualified grid column type,
        /// and a standard format string.
        /// </summary>
        public static void debugCreateConfigDataSource(DataSet theConfig, DataSet theDefault) {
            DataTable tColType = null;
            DataRow rColType = null;

            tColType = theConfig.Tables["T_COLUMN_TYPE"];
            tColType.Clear();
            rColType = tColType.NewRow();
            // The ID is the upper-cased display name, the same form that saveDefaultDataSource
            // writes into ID_COLUMN_TYPE and that getColumnTypeRowById searches for.
            rColType["ID"] = csColumnTypeId_String.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_String;
            rColType["DATA_TYPE"] = typeof(string).ToString();
            // AssemblyQualifiedName is stored instead of the short name so that Type.GetType can
            // find the WinForms column type from outside its assembly.
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_FileName.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_FileName;
            rColType["DATA_TYPE"] = typeof(string).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_FolderName.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_FolderName;
            rColType["DATA_TYPE"] = typeof(string).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_DateTime.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_DateTime;
            rColType["DATA_TYPE"] = typeof(DateTime).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Date.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Date;
            rColType["DATA_TYPE"] = typeof(DateTime).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            // "d" and "t" below are the standard short date and short time patterns. Date, Time
            // and DateTime share System.DateTime and differ only in FORMAT.
            rColType["FORMAT"] = "d";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Time.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Time;
            rColType["DATA_TYPE"] = typeof(DateTime).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "t";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Bool.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Bool;
            rColType["DATA_TYPE"] = typeof(bool).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewCheckBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Int.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Int;
            rColType["DATA_TYPE"] = typeof(int).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            // "G" is the general numeric format, so integers are shown without group separators or
            // decimals.
            rColType["FORMAT"] = "G";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Decimal.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Decimal;
            rColType["DATA_TYPE"] = typeof(decimal).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Currency.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Currency;
            rColType["DATA_TYPE"] = typeof(decimal).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            // "c" formats as currency using the culture that does the formatting. This row sets no
            // CULTURE, while the Euro and Dollar rows below pair "c" with de-DE and en-US.
            rColType["FORMAT"] = "c";
            rColType["IS_USED"] = true;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Euro.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Euro;
            rColType["DATA_TYPE"] = typeof(decimal).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "c";
            rColType["IS_USED"] = true;
            rColType["CULTURE"] = "de-DE";
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Dollar.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Dollar;
            rColType["DATA_TYPE"] = typeof(decimal).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewTextBoxColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "c";
            rColType["IS_USED"] = true;
            rColType["CULTURE"] = "en-US";
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Button.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Button;
            rColType["DATA_TYPE"] = typeof(string).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewButtonColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "";
            // Button and Image are the only two types with IS_USED set to false; all twelve others
            // are true.
            rColType["IS_USED"] = false;
            tColType.Rows.Add(rColType);

            rColType = tColType.NewRow();
            rColType["ID"] = csColumnTypeId_Image.ToUpper();
            rColType[csFieldName_NAME] = csColumnTypeId_Image;
            rColType["DATA_TYPE"] = typeof(object).ToString();
            rColType["COLUMN_TYPE"] = typeof(DataGridViewImageColumn).AssemblyQualifiedName;
            rColType["FORMAT"] = "";
            rColType["IS_USED"] = false;
            tColType.Rows.Add(rColType);

            // Marks all the new rows as unchanged, so the rebuilt table is treated as the loaded
            // state and not as pending edits.
            theConfig.AcceptChanges();
        }

        /// <summary>
        /// Matches on ColumnName in T_MAIN of the default set, so a column belongs to the defaults
        /// when its name is present there.
        /// </summary>
        public static bool isDefaultDataColumn(DataSet theDataSetDefault, string theId) {
            return theDataSetDefault.Tables["T_MAIN"].Columns.Contains(theId);
        }

        /// <summary>
        /// Single quotes are doubled so the id is a valid quoted literal in the DataTable.Select
        /// filter, e.g. O'Neil becomes ID='O''Neil'. A null id becomes ID='' through string
        /// concatenation. Returns the first match, or null when there is no match or no
        /// T_COLUMN_TYPE table.
        /// </summary>
        public static DataRow getColumnTypeRowById(DataSet theDataSetConfig, string theIdColumnType) {
            DataTable table = theDataSetConfig.Tables["T_COLUMN_TYPE"];
            if (table != null) {
                string id = theIdColumnType == null ? null : theIdColumnType.Replace("'", "''");
                DataRow[] rows = table.Select("ID='" + id + "'");

                if (rows.Length > 0) {
                    return rows[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Clear removes rows from every table of the default set, including T_MAIN, but keeps its
        /// columns. T_COLUMN is then rebuilt with one descriptor row per T_MAIN column, and the
        /// result is written to default.xml with its schema.
        /// </summary>
        public static void saveDefaultDataSource(DataSet theConfig, DataSet theDefault) {
            theDefault.Clear();
            DataTable tableSource = null;
            DataRow rowSource = null;

            // Clone copies only the schema, so the default set gets an empty T_DATASOURCE with the
            // same columns as the config.
            if (!theDefault.Tables.Contains("T_DATASOURCE")) {
                tableSource = theConfig.Tables["T_DATASOURCE"].Clone();
                tableSource.Rows.Clear();
                tableSource.AcceptChanges();
                theDefault.Tables.Add(tableSource);
            }

            tableSource = theDefault.Tables["T_COLUMN"];
            tableSource.Clear();

            foreach (DataColumn dc in theDefault.Tables["T_MAIN"].Columns) {
                rowSource = tableSource.NewRow();
                rowSource["ID"] = dc.ColumnName;

                // DateTime columns get the "DATE AND TIME" type and every other data type is
                // recorded as "STRING".
                string typeKey = csColumnTypeId_String;
                if (dc.DataType.FullName == typeof(DateTime).FullName) {
                    typeKey = csColumnTypeId_DateTime;
                }

                rowSource["ID_COLUMN_TYPE"] = typeKey.ToUpper();

                rowSource[csFieldName_NAME] = dc.Caption;

                // Only CREATE_DT is made visible and selectable. Every default column is read-only
                // and is stamped with the save time in CREATE_DT.
                bool visible = false;
                if (dc.ColumnName == "CREATE_DT") {
                    visible = true;
                }

                rowSource["IS_VISIBLE"] = visible;
                rowSource["IS_SELECTING"] = visible;
                rowSource["IS_READONLY"] = true;
                rowSource["CREATE_DT"] = DateTime.Now;
                rowSource["IS_COMBOBOX"] = false;

                tableSource.Rows.Add(rowSource);
            }

            theDefault.AcceptChanges();
            theDefault.WriteXml(getDefaultDataSourceFileName(), XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Reads default.xml and then adds any missing descriptor columns, so a file without them
        /// still loads with them present.
        /// </summary>
        public static void loadDefaultDataSource(DataSet theDataSet) {
            theDataSet.Clear();
            theDataSet.ReadXml(getDefaultDataSourceFileName(), XmlReadMode.ReadSchema);

            checkDataSetMainColumns(theDataSet);
        }

        /// <summary>
        /// Adds each missing column on its own. Rows that already exist get DBNull in the new
        /// columns. AcceptChanges on a table also commits any pending row edits in that table, so
        /// it runs only when a column was actually added.
        /// </summary>
        public static void checkDataSetMainColumns(DataSet theDataSetMain) {
            DataTable tableColumn = theDataSetMain.Tables["T_COLUMN"];
            bool columnAdded = false;
            if (!tableColumn.Columns.Contains("IS_COMBOBOX")) {
                tableColumn.Columns.Add("IS_COMBOBOX", typeof(bool));
                columnAdded = true;
            }

            if (!tableColumn.Columns.Contains("EXPRESSION")) {
                tableColumn.Columns.Add("EXPRESSION", typeof(string));
                columnAdded = true;
            }
            if (columnAdded) tableColumn.AcceptChanges();

            // Adds the same kind of checks to T_DATASOURCE for the password, encryption flag and
            // the two ADD_INS columns. Both tables must exist, or the Columns access throws.
            DataTable tableConfigFile = theDataSetMain.Tables["T_DATASOURCE"];
            bool configFileColumnAdded = false;
            if (!tableConfigFile.Columns.Contains("PASSWORD")) {
                tableConfigFile.Columns.Add("PASSWORD", typeof(string));
                configFileColumnAdded = true;
            }
            if (!tableConfigFile.Columns.Contains("IS_ENCRYPT")) {
                tableConfigFile.Columns.Add("IS_ENCRYPT", typeof(bool));
                configFileColumnAdded = true;
            }
            if (!tableConfigFile.Columns.Contains("ADD_INS_ASSEMBLY_FILE_NAME")) {
                tableConfigFile.Columns.Add("ADD_INS_ASSEMBLY_FILE_NAME", typeof(string));
                configFileColumnAdded = true;
            }
            if (!tableConfigFile.Columns.Contains("ADD_INS_CLASS_NAME")) {
                tableConfigFile.Columns.Add("ADD_INS_CLASS_NAME", typeof(string));
                configFileColumnAdded = true;
            }
            if (configFileColumnAdded) tableConfigFile.AcceptChanges();
        }

        /// <summary>
        /// A DBNull field gives null. Otherwise the field must hold a byte array, or the cast
        /// throws. The bytes are copied into a memory stream that is rewound to 0 before Icon reads
        /// it.
        /// </summary>
        public static Icon getIconFromField(DataRow theRow, string theFieldName) {

            if (!theRow.IsNull(theFieldName)) {
                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte[])theRow[theFieldName]);
                ms.Position = 0;
                return new Icon(ms);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Null when the field is empty; otherwise a bitmap drawn from the stored icon.
        /// </summary>
        public static Image getImageFromIconField(DataRow theRow, string theFieldName) {
            Icon objIcon = getIconFromField(theRow, theFieldName);

            if (objIcon != null) {
                // ToBitmap draws the icon into a new Bitmap, so the icon is released after it.
                using (objIcon) {
                    return objIcon.ToBitmap();
                }
            } else {
                return null;
            }
        }

        /// <summary>
        /// Trimmed and compared case-insensitively, so " right " gives MiddleRight. Only LEFT,
        /// CENTER and RIGHT are known, and each maps to the middle row. Empty or unknown values
        /// return theDefault.
        /// </summary>
        public static DataGridViewContentAlignment getDataGridViewContentAlignment(string theValue, DataGridViewContentAlignment theDefault) {
            if (!string.IsNullOrEmpty(theValue)) {
                string v = theValue.ToUpper().Trim();
                if (v == "LEFT") {
                    return DataGridViewContentAlignment.MiddleLeft;
                } else if (v == "CENTER") {
                    return DataGridViewContentAlignment.MiddleCenter;
                } else if (v == "RIGHT") {
                    return DataGridViewContentAlignment.MiddleRight;
                }
            }

            return theDefault;
        }

        /// <summary>
        /// Named colours are stored by name, e.g. "Red". Any other colour is stored as its signed
        /// ARGB integer, so opaque RGB 255,0,0 built with FromArgb becomes "-65536".
        /// </summary>
        public static string getStringFromColor(Color theColor) {
            if (theColor.IsNamedColor) {
                return theColor.Name;
            } else {
                return theColor.ToArgb().ToString();
            }
        }

        /// <summary>
        /// Tries the colour name first. Color.FromName gives ARGB 0 for an unknown name, and the
        /// code then parses the text as an ARGB integer, so "-65536" comes back as red. Text that
        /// is not a number, and a result of ARGB 0 (including the input "0"), both return
        /// theDefault.
        /// </summary>
        public static Color getColorFromString(string theValue, Color theDefault) {
            if (string.IsNullOrEmpty(theValue)) return theDefault;

            Color color = Color.FromName(theValue);

            if (color.ToArgb() == 0) {
                try {
                    color = Color.FromArgb(int.Parse(theValue));
                    if (color.ToArgb() == 0) {
                        return theDefault;
                    } else {
                        return color;
                    }
                } catch {
                    return theDefault;
                }
            } else {
                return color;
            }
        }

        /// <summary>
        /// Uses the current culture, so the decimal separator written here depends on the machine's
        /// settings.
        /// </summary>
        public static string getStringFromDecimal(decimal theValue) {
            return theValue.ToString();
        }

        /// <summary>
        /// Both '.' and ',' are turned into the current decimal separator before conversion. With a
        /// ',' separator, "3.5" becomes "3,5" and parses as 3.5. A value with group separators,
        /// such as "1,234.5", ends up with two separators, fails to parse and returns theDefault.
        /// </summary>
        public static decimal getDecimalFromString(string theValue, decimal theDefault) {
            if (string.IsNullOrEmpty(theValue)) return theDefault;

            try {
                //テーブルファイルに点（.）で値が入っていて上書きしようとした時に、それを解決するために作った
                theValue = theValue.Replace(".", Application.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                theValue = theValue.Replace(",", Application.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                return Convert.ToDecimal(theValue);
            } catch {
                return theDefault;
            }
        }

        /// <summary>
        /// Combined flags come out as a comma-separated list, e.g. "Bold, Italic", which
        /// getFontStyleFromString reads back by name.
        /// </summary>
        public static string getStringFromFontStyle(FontStyle theValue) {
            return theValue.ToString();
        }

        /// <summary>
        /// Matches upper-case style names anywhere in the text, so "Bold, Italic" gives
        /// Bold|Italic. Regular is zero, so OR-ing it changes nothing. Non-empty text that matches
        /// no name gives Regular, not theDefault.
        /// </summary>
        public static FontStyle getFontStyleFromString(string theValue, FontStyle theDefault) {
            if (string.IsNullOrEmpty(theValue)) return theDefault;

            try {
                theValue = theValue.ToUpper();
                FontStyle fStyle = FontStyle.Regular;
                if (theValue.Contains(FontStyle.Bold.ToString().ToUpper())) {
                    fStyle = fStyle | FontStyle.Bold;
                }
                if (theValue.Contains(FontStyle.Italic.ToString().ToUpper())) {
                    fStyle = fStyle | FontStyle.Italic;
                }
                if (theValue.Contains(FontStyle.Regular.ToString().ToUpper())) {
                    fStyle = fStyle | FontStyle.Regular;
                }
                if (theValue.Contains(FontStyle.Strikeout.ToString().ToUpper())) {
                    fStyle = fStyle | FontStyle.Strikeout;
                }
                if (theValue.Contains(FontStyle.Underline.ToString().ToUpper())) {
                    fStyle = fStyle | FontStyle.Underline;
                }

                return fStyle;
            } catch {
                return theDefault;
            }
        }
    }

}
