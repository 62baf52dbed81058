/*
 * Exports the rows of a DataGridView to an HTML or tab-separated text file chosen by the user in a
 * save dialog. Run builds the exported column set, ordered by on-screen position, then drives the
 * converter in a fixed order: Start, header start, one header cell per column, header stop, one
 * start/cells/stop sequence per row, and Stop. Selected rows are exported if there are any,
 * otherwise all rows, always in grid order and without the new-row placeholder. After each row the
 * optional progress handler gets that row's index as its sender.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

namespace Galrivia.EasyTables
{
	public class DataGridViewConverter
	{
		#region ++ STATIC METHODS ++
		/// <param name="theGridConverterType">the type of converter</param>
		/// <param name="theDataGridView">the grid</param>
		/// <param name="theColumnsHeaders">only for these columns will be converted</param>
		/// <param name="theProcessingEvent">[object = rowIndex]</param>
		public static void Run(GridConverterType theGridConverterType, DataGridView theDataGridView, ArrayList theColumnsHeaders, EventHandler theProcessingEvent)
		{
			string fileName = string.Empty;
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				if (theGridConverterType == GridConverterType.ctHTML)
				{
					dlg.Filter = "Html Files (*.html;*.htm)|*.html;*.htm|All files (*.*)|*.*";
				}

				if (theGridConverterType == GridConverterType.ctText)
				{
					dlg.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*";
				}

				// Cancelling the dialog returns before any converter is created, so no file is
				// touched.
				if (dlg.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				fileName = dlg.FileName;
			}

			GridConverter converter = null;
			bool started = false;

			if (theGridConverterType == GridConverterType.ctHTML)
			{
				converter = new HtmlConverter();
			}

			if (theGridConverterType == GridConverterType.ctText)
			{
				converter = new TextConverter();
			}

			// Only the HTML and text types create a converter; for any other type the dialog is
			// still shown but nothing is written.
			if (converter != null)
			{
				try
				{
					// Keyed by DisplayIndex so columns come out in on-screen order: DisplayIndex
					// values 2, 0, 1 are written as 0, 1, 2.
					SortedDictionary<int, DataGridViewColumn> showedColumns = new SortedDictionary<int, DataGridViewColumn>();
					foreach (DataGridViewColumn col in theDataGridView.Columns)
					{
						bool visible = col.Visible;
						if (visible && theColumnsHeaders != null)
						{
							// ArrayList.Contains compares with Equals, so a column is kept only if
							// its header text matches an entry exactly; a null list keeps every
							// visible column.
							visible = theColumnsHeaders.Contains(col.HeaderText);
						}
						if (visible)
						{
							showedColumns.Add(col.DisplayIndex, col);
						}
					}

					converter.Start(fileName, showedColumns);
					started = true;
					converter.headerStart();

					// Добавление заголовка			
					foreach (KeyValuePair<int, DataGridViewColumn> keyPair in showedColumns)
					{
						converter.headerAddCell(keyPair.Value, keyPair.Value.HeaderText);
					}
					converter.headerStop();

					#region << add data >>				
					// select what rows will be converted
					IList lSourceRows = null;
					DataGridViewSelectedRowCollection selRows = theDataGridView.SelectedRows;
					if (selRows.Count > 0)
					{
						lSourceRows = selRows;
					}
					else
					{
						lSourceRows = theDataGridView.Rows;
					}					
					List<DataGridViewRow> lRows = new List<DataGridViewRow>(lSourceRows.Count);
					// Walking the grid's Rows keeps output in grid order, whatever order the
					// selected rows are listed in; each Contains scans the source list.
					for (int i = 0, I = theDataGridView.RowCount; i < I; ++i)
					{
						if (!theDataGridView.Rows[i].IsNewRow && lSourceRows.Contains(theDataGridView.Rows[i]))
						{
							// skip add row
							lRows.Add(theDataGridView.Rows[i]);
						}
					}

					// data
					for (int i = 0, I = lRows.Count; i < I; ++i)
					{
						converter.dataStartRow();
						DataGridViewRow row = lRows[i];
						foreach (KeyValuePair<int, DataGridViewColumn> keyPair in showedColumns)
						{
							DataGridViewColumn col = keyPair.Value;
							bool visible = col.Visible;
							if (visible && theColumnsHeaders != null)
							{
								visible = theColumnsHeaders.Contains(col.HeaderText);
							}
							if (visible)
							{
								// Cells are indexed by the column's Index in the Columns
								// collection, not by its DisplayIndex key.
								DataGridViewCell cell = row.Cells[col.Index];
								String data = "";
								// extract value
								if (cell.Value != null && cell.Value != DBNull.Value)
								{
									// Decimals are written with plain ToString and ignore the
									// cell's display format; other types use FormattedValue, so
									// the exported text matches what the grid shows.
									if (cell.ValueType == typeof(decimal))
									{
										data = cell.Value.ToString();
									}
									else
									{
										data = cell.FormattedValue.ToString();
									}
								}
								// add value
								converter.dataAddCell(col, data);
							}
						}

						// update progress bar
						if (theProcessingEvent != null)
						{
							// The handler runs before the row is closed, with null event args.
							theProcessingEvent(row.Index, null);
						}

						converter.dataStopRow();
					}
					#endregion // add data
				}
				finally
				{
					// Closes the file even when the export fails partway, once Start has opened it,
					// so an error in opening reaches the caller. The partial output is kept.
					if (started)
						converter.Stop();
				}
			}
		}
		#endregion // STATIC METHODS
	}
}
