/*
 * Entry point of the example program. When findPrevInstance returns true it shows a message and
 * quits. Otherwise it prepares the configuration and a file logger, then fills one DataSet either
 * from the XML file named by the first argument or from the default data source, and runs
 * FormTable on it. stopInstance runs in the finally block, both when the form's loop ends and when
 * any step before it throws.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Galrivia.EasyTables.Util;

namespace Galrivia.EasyTables.Example
{
    static class Program
    {
        /// <summary>
        /// Starts one copy, prepares the data folders, and shows the table file named by the first
        /// argument, or the default data source without one.
        /// </summary>
        [STAThread]
        static void Main(string[] theArgs)
        {
            // Returning here, before the try block, means stopInstance is not called for a copy
            // that never started.
            if (MmOneInstance.findPrevInstance(EasyTablesHelper.csApplicationName))
            {
                MessageBox.Show(EasyTablesHelper.csApplicationAlreadyRunning);
                return;
            }

            try
            {
                EasyTablesHelper.checkConfigAndDefaultDataSetBeforeStart();
                EasyTablesHelper.Logger = new LoggerInFile(EasyTablesHelper.getLogFileName());
                EasyTablesHelper.Logger.Info("Start", theArgs.Length > 0 ? theArgs[0] : EasyTablesHelper.csDefaultFileName);

                DataSet data = new DataSet();
                if (theArgs.Length > 0)
                {
                    // ReadSchema takes the tables and types stored in the file itself;
                    // checkDataSetMainColumns then adds the T_COLUMN and T_DATASOURCE columns an
                    // older file lacks, as the tests check.
                    data.ReadXml(EasyTablesHelper.getDataFullFileName(theArgs[0]), XmlReadMode.ReadSchema);
                    EasyTablesHelper.checkDataSetMainColumns(data);
                }
                else
                {
                    EasyTablesHelper.loadDefaultDataSource(data);
                }

                Application.EnableVisualStyles();
                Application.Run(new FormTable(data));
            }
            finally
            {
                MmOneInstance.stopInstance();
            }
        }
    }
}
