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
		/// <summary>
		/// Encodes a cell value for HTML output. A null value is not allowed, because its Length is
		/// read for the buffer size. The buffer starts at about 110% of the input, so "abcdefghij"
		/// reserves 11 characters.
		/// </summary>
		public static string getHTMLString(string theValue)
		{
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
						// Line feeds become line breaks so multi-line cells keep their shape.
						// Carriage returns fall through to the default branch unchanged.
						case 10: // break
							result.Append("<br />");
							break;

						// A tab becomes four spaces.
						case 9: // tab
							result.Append("    ");
							break;

						// A space after a space becomes a non-breaking one, so runs of spaces
						// do not collapse when the page is shown.
						case 32: // space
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

		/// <summary>
		/// Removes anything shaped like a tag, from '&lt;' to the next '&gt;'. Entities such as
		/// "&amp;amp;" stay as they are.
		/// </summary>
		public static string stripHTML(string theHTML)
		{
			Regex _MyRegex = new Regex(@"<[^>]+>", RegexOptions.IgnoreCase);
			return _MyRegex.Replace(theHTML, "");
		}
		#endregion // STATIC METHODS

		/// <summary>
		/// 
		/// </summary>
		/// <param name="theFileName"></param>
		public void Start(String theFileName, IDictionary<int, DataGridViewColumn> theColumns)
		{
			// The writer stays open until Stop closes it, so every call made between Start and
			// Stop writes to this file.
			ret = new HtmlTextWriter(new StreamWriter(theFileName));

			ret.Indent = 1;

			#region << html >>
			ret.WriteBeginTag("html");
			ret.WriteAttribute("xmlns", "http://www.w3.org/1999/xhtml");
			ret.Write(">");
			#endregion // html

			#region << head >>
			ret.WriteFullBeginTag("head");

			ret.WriteBeginTag("meta");
			ret.WriteAttribute("http-equiv", "Content-Type");
			ret.WriteAttribute("content", "text/html; charset=utf-8");
			ret.Write(">");
			ret.WriteEndTag("meta");

			#region << an cs style >>
			// Class names are rebuilt on each Start so that styles from an earlier export are not
			// reused.
			_css.Clear();

			#region << style >>
			ret.WriteBeginTag("style");
			ret.WriteAttribute("type", "text/css");
			ret.Write(">");

			ret.Write("TD,TABLE {border-color: gray; border-style: solid; } ");
			ret.Write("TABLE {border-width: 0 0 1px 1px; border-spacing: 0; border-collapse: collapse; } ");
			ret.Write("TD {margin: 0; border-width: 1px 1px 0 0; padding: 4px; } ");
			ret.Write("TD.cssHeader {color: #000000; background: #F0F0F0; text-align: center; font-size: 10pt; font-style: normal; font-weight: bold; font-family: Tahoma,Arial; } ");

			// Emits one CSS class per exported column, named "ccs" plus the display index, such as
			// "ccs3". The colours are written as six hex digits, so red 255,0,0 gives "#FF0000".
			foreach (KeyValuePair<int, DataGridViewColumn> keyPair in theColumns)
			{
				DataGridViewColumn col = keyPair.Value;
				DataGridViewCellStyle curStyle =col.InheritedStyle;
				if (curStyle != null)
				{
					string align = "left";
					// Only MiddleCenter and MiddleRight are mapped. Every other alignment,
					// including top and bottom variants, is written as left.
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

					string curCss = "ccs" + keyPair.Key;
					ret.Write(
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

					// dataAddCell uses this map. A column whose inherited style was null gets no
					// class and falls back to the plain TD rule.
					_css.Add(col, curCss);
				}
			}

			ret.WriteEndTag("style");
			#endregion // style

			#endregion // an cs style
					
			ret.WriteEndTag("head");
			#endregion // head

			ret.WriteFullBeginTag("body");
			ret.WriteBeginTag("table");
			ret.Write(">");
		}

		public void Stop()
		{
			ret.WriteEndTag("table");
			ret.WriteEndTag("body");
			ret.WriteEndTag("html");
			ret.Flush();
			ret.Close();
		}

		public void headerStart()
		{
			ret.WriteFullBeginTag("tr");
		}

		public void headerStop()
		{
			ret.WriteEndTag("tr");
		}

		public void headerAddCell(DataGridViewColumn theColumn, string theValue)
		{
			ret.WriteBeginTag("td");
			ret.WriteAttribute("class", "cssHeader");
			ret.Write(">");
			ret.Write(getHTMLString(theValue));
			ret.WriteEndTag("td");
		}

		public void dataStartRow()
		{
			ret.WriteFullBeginTag("tr");
		}

		public void dataAddCell(DataGridViewColumn theColumn, string theValue)
		{
			ret.WriteBeginTag("td");
			// A column that was not passed to Start has no entry, so its cell is written without a
			// class.
			if (_css.ContainsKey(theColumn))
			{
				ret.WriteAttribute("class", _css[theColumn]);
			}
			ret.Write(">");
			ret.Write(getHTMLString(theValue));
			ret.WriteEndTag("td");
		}

		public void dataStopRow()
		{
			ret.WriteEndTag("tr");
		}

		#region << private >>
		HtmlTextWriter ret;
		Dictionary<System.Windows.Forms.DataGridViewColumn, string> _css = new Dictionary<DataGridViewColumn, string>();		
		#endregion // private
	}
}
