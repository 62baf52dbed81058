using System;
using System.IO;
using System.Collections.Generic;

using System.Windows.Forms;

namespace Galrivia.EasyTables
{
	class TextConverter : GridConverter
	{
		private string _delim = "\t";

		#region ++ STATIC METHODS ++
		/// <summary>
		/// Replaces CR and LF with spaces so that each grid row stays on one text line, and tabs,
		/// the delimiter, so that each value stays in its column.
		/// </summary>
		public static string getTextString(string theValue)
		{
			string tmp = theValue.Replace(Convert.ToChar(13), ' ');
			tmp = tmp.Replace(Convert.ToChar(10), ' ');
			tmp = tmp.Replace(Convert.ToChar(9), ' ');
			return tmp;
		}	
		#endregion // STATIC METHODS

		public void Start(String theFileName, IDictionary<int, DataGridViewColumn> theColumns)
		{
			_writer = new System.IO.StreamWriter(theFileName);
		}

		public void Stop()
		{
			_writer.Flush();
			_writer.Close();
			_writer.Dispose();
		}

		public void headerStart()
		{
		}

		public void headerStop()
		{
			// Two line breaks end the header line and leave one blank line before the data.
			_writer.WriteLine();
			_writer.WriteLine();
		}

		public void headerAddCell(DataGridViewColumn theColumn, string theValue)
		{
			// Header text is written raw, and every cell, including the last one, is followed by a
			// tab.
			_writer.Write(theValue + _delim);
		}

		public void dataStartRow()
		{
		}

		public void dataAddCell(DataGridViewColumn theColumn, string theValue)
		{
			_writer.Write(getTextString(theValue) + _delim);
		}

		public void dataStopRow()
		{
			_writer.WriteLine();
		}		

		private StreamWriter _writer;
	}
}
