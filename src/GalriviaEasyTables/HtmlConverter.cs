/*
 * Writes the exported grid as an XHTML page through an HtmlTextWriter over a file stream. Start
 * writes the head, a fixed stylesheet, and one CSS class per column built from its inherited cell
 * style, named from the column's DisplayIndex key and remembered in _css; it then opens the table.
 * Header and data calls write rows and cells, data cells taking their column's class from _css,
 * and Stop closes the table, body and html tags and the file. Start must run first, since it
 * creates the writer every other method uses. Cell text passes through getHTMLString, which
 * HTML-encodes it and keeps line breaks and repeated spaces visible.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using System.Drawing;
using System.Web.UI;
using System.Windows.Forms;

namespace Galrivia.EasyTables
{
	class HtmlConverter : GridConverter
	{
		#region ++ STATIC METHODS ++
		public static string getHTMLString(string theValue)
		{
			// Encoding first escapes <, > and &, so the markup added below, such as "<br />", is
			// the only markup in the result; theValue must not be null.
			char[] chars = System.Web.HttpUtility.HtmlEncode(theValue).ToCharArray();
			StringBuilder result = new StringBuilder(theValue.Length + (int)(theValue.Length * 0.1));

			int cnvInt;
			foreach (char c in chars)
			{
				cnvInt = Convert.ToInt32(c);
				// Anything past ASCII becomes a numeric reference, so 'é' (233) is written as
				// "&#233;" and the page does not depend on the file's encoding.
				if (cnvInt > 127)
				{ // special chars
					result.AppendFormat("&#{0};", cnvInt);
				}
				else
				{
					switch (cnvInt)
					{
						// Only LF becomes a break; CR (13) falls to default and passes through, so
						// "a\r\nb" gives "a\r<br />b".
						case 10: // break
							result.Append("<br />");
							break;

						case 9: // tab
							// The four spaces are appended directly and skip the space rule below,
							// though a space after them becomes "&nbsp;".
							result.Append("    ");
							break;

						// A space after a space becomes a non-breaking one, so runs of spaces
						// do not collapse when the page is shown.
						case 32: // space
							// Only the last appended character is checked, so spaces alternate: "a
							// b" (three spaces) gives "a &nbsp; b", since the third space follows
							// ';'.
							if (result.Length > 0 && result[result.Length - 1] == ' ')
							{
								result.Append("&nbsp;");
							}
							else
							{
								result.Append(' ');
							}
							break;

						default:
							result.Append(c);
							break;
					}
				}
			}

			return result.ToString();
		}

		public static string stripHTML(string theHTML)
		{
			// Removes every span from '<' to the next '>'; a '<' with no later '>' is left in
			// place.
			Regex regex = new Regex(@"<[^>]+>", RegexOptions.IgnoreCase);
			return regex.Replace(theHTML, "");
		}
		#endregion // STATIC METHODS

		/// <summary>
		/// 
		/// </summary>
		/// <param name="theFileName"></param>
		public void Start(String theFileName, IDictionary<int, DataGridViewColumn> theColumns)
		{
			_writer = new HtmlTextWriter(new StreamWriter(theFileName));

			_writer.Indent = 1;

			#region << html >>
			_writer.WriteBeginTag("html");
			_writer.WriteAttribute("xmlns", "http://www.w3.org/1999/xhtml");
			// WriteBeginTag leaves the tag open, so '>' is written by hand after the attributes.
			_writer.Write(">");
			#endregion // html

			#region << head >>
			_writer.WriteFullBeginTag("head");

			_writer.WriteBeginTag("meta");
			_writer.WriteAttribute("http-equiv", "Content-Type");
			_writer.WriteAttribute("content", "text/html; charset=utf-8");
			_writer.Write(">");
			_writer.WriteEndTag("meta");

			#region << an cs style >>
			// Cleared so a second Start on the same instance keeps no classes from earlier
			// columns.
			_css.Clear();

			#region << style >>
			_writer.WriteBeginTag("style");
			_writer.WriteAttribute("type", "text/css");
			_writer.Write(">");

			_writer.Write("TD,TABLE {border-color: gray; border-style: solid; } ");
			_writer.Write("TABLE {border-width: 0 0 1px 1px; border-spacing: 0; border-collapse: collapse; } ");
			_writer.Write("TD {margin: 0; border-width: 1px 1px 0 0; padding: 4px; } ");
			_writer.Write("TD.cssHeader {color: #000000; background: #F0F0F0; text-align: center; font-size: 10pt; font-style: normal; font-weight: bold; font-family: Tahoma,Arial; } ");

			foreach (KeyValuePair<int, DataGridViewColumn> keyPair in theColumns)
			{
				DataGridViewColumn col = keyPair.Value;
				DataGridViewCellStyle curStyle =col.InheritedStyle;
				if (curStyle != null)
				{
					string align = "left";
					// Only MiddleCenter and MiddleRight are mapped; every other alignment, such as
					// TopRight, falls back to left.
					if (curStyle.Alignment == DataGridViewContentAlignment.MiddleCenter)
					{
						align = "center";
					}
					if (curStyle.Alignment == DataGridViewContentAlignment.MiddleRight)
					{
						align = "right";
					}
					// The size is written with a decimal point, such as "8.25", whatever the
					// current culture, as CSS needs.
					String fontSize = curStyle.Font.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture);
					String fontStyle = "normal";
					if (curStyle.Font.Italic)
					{
						fontStyle = "italic";
					}

					String fontWeight = "normal";
					if (curStyle.Font.Bold)
					{
						fontWeight = "bold";
					}

					String fontFamily = curStyle.Font.Name;

					// DisplayIndex key 3 gives class "ccs3" and the rule "TD.ccs3 { ... }".
					string curCss = "ccs" + keyPair.Key;
					// Each color channel is written as two hex digits, so a red ForeColor (255, 0,
					// 0) becomes "#FF0000"; alpha is dropped.
					_writer.Write(
						String.Format("TD.{0} {{" +
							"color: #{1}{2}{3}; " +
							"background: #{4}{5}{6}; " +
							"text-align: {7}; " +
							"font-size: {8}pt; " +
							"font-style: {9}; " +
							"font-weight: {10}; " +
							"font-family: {11},Arial; " +
							"}}",
							curCss,
							curStyle.ForeColor.R.ToString("X2"),
							curStyle.ForeColor.G.ToString("X2"),
							curStyle.ForeColor.B.ToString("X2"),
							curStyle.BackColor.R.ToString("X2"),
							curStyle.BackColor.G.ToString("X2"),
							curStyle.BackColor.B.ToString("X2"),
							align,
							fontSize,
							fontStyle,
							fontWeight,
							fontFamily
							)
						);

					// Read by dataAddCell; header cells use the fixed cssHeader class instead.
					_css.Add(col, curCss);
				}
			}

			_writer.WriteEndTag("style");
			#endregion // style

			#endregion // an cs style
					
			_writer.WriteEndTag("head");
			#endregion // head

			_writer.WriteFullBeginTag("body");
			_writer.WriteBeginTag("table");
			// The table stays open across all header and data rows until Stop closes it.
			_writer.Write(">");
		}

		public void Stop()
		{
			_writer.WriteEndTag("table");
			_writer.WriteEndTag("body");
			_writer.WriteEndTag("html");
			_writer.Flush();
			// Closing the HtmlTextWriter also closes the StreamWriter and releases the file.
			_writer.Close();
		}

		public void headerStart()
		{
			_writer.WriteFullBeginTag("tr");
		}

		public void headerStop()
		{
			_writer.WriteEndTag("tr");
		}

		public void headerAddCell(DataGridViewColumn theColumn, string theValue)
		{
			_writer.WriteBeginTag("td");
			_writer.WriteAttribute("class", "cssHeader");
			_writer.Write(">");
			_writer.Write(getHTMLString(theValue));
			_writer.WriteEndTag("td");
		}

		public void dataStartRow()
		{
			_writer.WriteFullBeginTag("tr");
		}

		public void dataAddCell(DataGridViewColumn theColumn, string theValue)
		{
			_writer.WriteBeginTag("td");
			// Columns with no inherited style got no class in Start and are written as a plain
			// <td>.
			if (_css.ContainsKey(theColumn))
			{
				_writer.WriteAttribute("class", _css[theColumn]);
			}
			_writer.Write(">");
			_writer.Write(getHTMLString(theValue));
			_writer.WriteEndTag("td");
		}

		public void dataStopRow()
		{
			_writer.WriteEndTag("tr");
		}

		#region << private >>
		/// <summary>
		/// Null until Start runs.
		/// </summary>
		HtmlTextWriter _writer;
		Dictionary<System.Windows.Forms.DataGridViewColumn, string> _css = new Dictionary<DataGridViewColumn, string>();		
		#endregion // private
	}
}
