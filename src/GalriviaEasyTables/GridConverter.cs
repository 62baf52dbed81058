using System;
using System.Collections.Generic;

using System.Windows.Forms;

namespace Galrivia.EasyTables
{
	/// <summary>
	/// The output formats that DataGridViewConverter.Run can write.
	/// </summary>
	public enum GridConverterType
	{
		ctHTML,
		ctText
	}

	/// <summary>
	/// One output format for DataGridViewConverter: Start opens the file, the header and data calls
	/// write the cells in display order, and Stop closes the file.
	/// </summary>
	public interface GridConverter
	{
		void Start(String theFileName, IDictionary<int, DataGridViewColumn> theColumns);
		void Stop();
		void headerStart();
		void headerStop();
		void headerAddCell(DataGridViewColumn theColumn, string theValue);
		void dataStartRow();
		void dataAddCell(DataGridViewColumn theColumn, string theValue);
		void dataStopRow();
	}
}
